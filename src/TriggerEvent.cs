/*
 * When an object tagged Player enters this 2D trigger, calls the method named Event on ScriptObj
 * through SendMessage, then deactivates itself if once is set.
 */
using UnityEngine;

public class TriggerEvent : MonoBehaviour {

	public MonoBehaviour ScriptObj;
	public string Event;
	public bool once = true;

	void OnTriggerEnter2D(Collider2D collision){
		if(collision.tag == "Player"){
			ScriptObj.SendMessage(Event);
			 if (once){
				this.gameObject.SetActive(false);
			}
		}
	}
}

/*
 * Keeps a list of the creature transforms currently inside this trigger. The faction comes from a
 * parent Creature or, failing that, from the ArrowController's parent. It filters by faction only
 * when AC is set, so without an arrow every creature, allies included, is listed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RangeTrigger : MonoBehaviour {

    public ArrowController AC;
    c.Factions faction;

    void Awake(){
        if (GetComponentInParent<Creature>()){
            faction = GetComponentInParent<Creature>().faction;
        }
        else if (AC){
            faction = AC.parent;
        }
    }

    public List<Transform> targetsList = new List<Transform>();

    void OnTriggerEnter2D(Collider2D coll){
        if (!coll.GetComponent<Creature>()){
            return;
        }

        if (!targetsList.Contains(coll.transform)){
            // The Contains check above keeps entries unique.
            if (AC == null || coll.GetComponent<Creature>().faction != faction){
                targetsList.Add(coll.transform);
            }
        }

        UpdateList();
    }

    void OnTriggerExit2D(Collider2D coll){
        if (targetsList.Contains(coll.transform)){
            targetsList.Remove(coll.transform);
        }
        UpdateList();
    }

    /// <summary>
    /// Drops destroyed or inactive entries, walking backwards so RemoveAt does not skip any; runs
    /// after every enter and exit.
    /// </summary>
    public void UpdateList() {
        if (targetsList.Count > 0){
            for (int i = targetsList.Count - 1; i >= 0; i--) {
                if (targetsList[i] == null || !targetsList[i].gameObject.activeInHierarchy) {
                    targetsList.RemoveAt(i);
                }
            }
        }
    }
}

/*
 * Shows a door as open or closed by switching between two child objects, and tells the GameManager
 * which door the player is standing at. When the player enters the trigger of a door that needs no
 * key, the door registers itself, and leaving clears it. Any enter or exit then asks the
 * GameManager to check the doors again.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    private bool opened;

    public bool needKey;

    public GameObject Opened;

    public GameObject Closed;

    public AudioClip UseDoorSound;

    void Awake()
    {
        UpdateDoor();
    }

    public void UseDoor()
    {
        // A door that needs a key ignores this call completely, so neither its state nor its sound
        // changes.
        if (!needKey)
        {
            opened = !opened;
            UpdateDoor();

            // The sound plays only when a clip is set and an SFXController exists, at that
            // controller's own position.
            if (UseDoorSound != null && FindObjectOfType<SFXController>())
            {
                FindObjectOfType<SFXController>().PlaySFX(UseDoorSound, FindObjectOfType<SFXController>().transform.position);
            }
        }
    }

    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if(!needKey)
            {
                FindObjectOfType<GameManager>().doorObj = this;
            }
        }
        // Runs for every collider that enters, not only the player.
        FindObjectOfType<GameManager>().CheckDoors();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            // Clears the current door on exit only if it is still this one.
            if (FindObjectOfType<GameManager>().doorObj == this)
            {
                FindObjectOfType<GameManager>().doorObj = null;
            }
        }
        FindObjectOfType<GameManager>().CheckDoors();
    }
}

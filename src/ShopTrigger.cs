using UnityEngine;

public class ShopTrigger : MonoBehaviour
{
    public GameObject ShopButton;

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// While the player stays inside, the shop button shows and the parent turns toward the player.
    /// </summary>
    public void OnTriggerStay2D(Collider2D coll)
    {
            if (coll.tag == "Player")
            {
                ShopButton.SetActive(true);
                GetComponentInParent<Controller>().Rotate(coll.transform.position - transform.parent.position);
                // Joystick button 3 opens the sell screen.
                if (Input.GetKeyDown(KeyCode.JoystickButton3))
                {
                    FindObjectOfType<GameManager>().DisplaySell();
                }
            }
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
            if (coll.tag == "Player")
            {
                ShopButton.SetActive(false);
            }
    }
}

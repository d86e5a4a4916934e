using UnityEngine;

public class ShopTrigger : MonoBehaviour
{
    public GameObject ShopButton;

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// Joystick button 3 opens the sell screen while the player stands inside (the shop button
    /// shows) and the game runs. A key press lasts one frame, so it is read here and not in the
    /// trigger callback, which runs only on frames with a physics step.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.JoystickButton3) && ShopButton.activeInHierarchy && FindObjectOfType<GameManager>().screenState == GameManager.ScreenStates.GAME)
        {
            FindObjectOfType<GameManager>().DisplaySell();
        }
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

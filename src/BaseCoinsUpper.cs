/*
 * Drives a UI money pickup that slides toward a screen point and, when destroyed while active,
 * adds its value to the saved coin or gem total. Initialize must run after targetPosition is set:
 * it sets the heading, shows a popup and plays a spawn sound. Update moves the pickup only once
 * that heading is non-zero and destroys it near the target. OnDestroy then credits the total,
 * refreshes the shown amount and triggers the counter animation.
 */
using UnityEngine;

public class BaseCoinsUpper : MonoBehaviour {

    public int value = 1;

    public AudioClip goldSFX;
    public AudioClip[] goldSpawn;

    SFXController SFX;
    Animator anim;

    public Vector2 targetPosition;

    public bool active = false;

    private PopupTextManager Popup;

    RectTransform rect;
    Vector2 direction;

    public MoneyType type;

    /// <summary>
    /// The counter Animator is found by the tag "coins" or "gems" according to type; it plays its
    /// "Up" trigger when the value is credited.
    /// </summary>
    private void Awake() {
        if (type == MoneyType.Coins) {
            anim = GameObject.FindGameObjectWithTag("coins").GetComponent<Animator>();
        } else {
            anim = GameObject.FindGameObjectWithTag("gems").GetComponent<Animator>();
        }
        SFX = FindObjectOfType<SFXController>();
        Popup = FindObjectOfType<PopupTextManager>();
        rect = GetComponent<RectTransform>();
    }

    public void Initialize() {
        // Until this runs, direction stays zero and Update leaves the pickup where it is.
        direction = (targetPosition - (Vector2)rect.localPosition).normalized;

        if (type == MoneyType.Coins) {
            Popup.CreatePopupText(rect.position, "+" + value, Color.yellow, Random.Range(0.8f, 1.2f));
        } else {
            Popup.CreatePopupText(rect.position, "+" + value, Color.green, Random.Range(0.8f, 1.2f));
        }

        if (SFX && goldSpawn.Length > 0) {
            SFX.PlaySFX(goldSpawn[Random.Range(0,goldSpawn.Length)], SFX.transform.position);
        }
    }

    void Update() {

        if (direction != Vector2.zero) {
            direction = (targetPosition - (Vector2)rect.localPosition).normalized;
            // Moves 25 units per frame, not scaled by time, and stops once within √200 ≈ 14.1
            // units of the target.
            rect.Translate(direction * 25f);

            if((targetPosition - (Vector2)rect.localPosition).sqrMagnitude < 200f) {
                Destr();
            }
        }
    }

    public void Destr() {
        Destroy(gameObject);
    }

    private void OnDestroy() {
        // Only active pickups credit, and any destruction of one counts, not only arrival at the
        // target.
        if (active) {

            if (type == MoneyType.Coins) {
                // Reads the stored total with a default of 0 and writes it back with the value
                // added.
                FileBasedPrefs.SetInt("money", FileBasedPrefs.GetInt("money", 0) + value);
            } else {
                FileBasedPrefs.SetInt("gems", FileBasedPrefs.GetInt("gems", 0) + value);
            }

            BaseManager.Instance.UpdateMoneyText();

            anim.SetTrigger("Up");
            if (SFX) {
                SFX.PlaySFX(goldSFX, SFX.transform.position);
            }
        }

    }
}

/*
 * Shows one effect's icon and a countdown read from its timeReal, and blanks the text once the
 * countdown ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectIcon : MonoBehaviour {

    public IEffect effect;

    public Image icon;
    public Text CD;

    float timeCD;

    public void Init(IEffect effect) {
        this.effect = effect;
        icon.sprite = effect.icon;
        CD.text = effect.time.ToString();
        timeCD = effect.time;
    }

    void FixedUpdate() {
        // Before Init, timeCD is 0, so only the blanking branch runs. Once timeReal reaches 0, the
        // next tick blanks the text.
        if (timeCD > 0) {
            timeCD = effect.timeReal;
            CD.text = timeCD.ToString("F1");
        } else {
            CD.text = string.Empty;
        }
    }
}

/*
 * One companion's HUD entry. SetCreature stores the creature, shows its level, and sets the icon
 * or hides it when no sprite is given. FixedUpdate fills the HP and ST bars with each value's
 * current-to-max ratio, until the creature is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetUI_stats : MonoBehaviour {
    public Image icon;
    public Image hp_bar, mp_bar;
    public Text lvl;
    public Creature creature;

    public void SetCreature(Creature c, Sprite sprite) {
        creature = c;
        lvl.text = c.lvl.ToString();
        if (sprite != null) {
            icon.sprite = sprite;
        } else {
            icon.enabled = false;
        }
    }

    void FixedUpdate() {
        if (creature != null) {
            hp_bar.fillAmount = creature.HP_cur / creature.HP_max;
            mp_bar.fillAmount = creature.ST_cur / creature.ST_max;
        }
    }
}

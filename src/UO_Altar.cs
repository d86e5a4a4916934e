/*
 * Altar that applies a buff to the creature using it, swaps two sets of objects, then stays
 * unavailable for timeUseOffset seconds. The swap is undone inside Condition, so the used look
 * lasts until a player enters the trigger after the cooldown. For example, used at 100 s with
 * offset 30, an entry at 120 s is refused, and one at 131 s restores the objects and allows use.
 */
using UnityEngine;

public class UO_Altar : IUO
{
    public Buff effect;
    public GameObject[] disableOnUse;
    public GameObject[] enableOnUse;

    public float timeUseOffset;
    private float _time;
    private bool used = false;
    public override bool Condition(Creature t)
    {
        if (used)
        { if (Time.time > _time)
            {
                if (disableOnUse != null && disableOnUse.Length > 0)
                {
                    foreach (var go in disableOnUse)
                    {
                        go.SetActive(true);
                    }
                }
                if (enableOnUse != null && enableOnUse.Length > 0)
                {
                    foreach (var go in enableOnUse)
                    {
                        go.SetActive(false);
                    }
                }
                used = false;
            }
        }
        return Time.time > _time;
    }

    public override void OnUse()
    {
        if (disableOnUse != null && disableOnUse.Length > 0)
        {
            foreach (var go in disableOnUse)
            {
                go.SetActive(false);
            }
        }
        if (enableOnUse != null && enableOnUse.Length > 0)
        {
            foreach (var go in enableOnUse)
            {
                go.SetActive(true);
            }
        }
        target.AddEffect(effect, true);
        _time = Time.time + timeUseOffset;
        used = true;
    }
}

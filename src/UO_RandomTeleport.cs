/*
 * Teleport pad that sends the user to a random other pad that existed at Initialize. It then puts
 * both pads on the same fading cooldown, so the user cannot bounce straight back. A pad with no
 * partners stays dimmed and unusable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UO_RandomTeleport : IUO 
{
    public GameObject particles;

    List<UO_RandomTeleport> teleports;
    SpriteRenderer SR;
    bool canUse;

    public override void Initialize()
    {
        SR = GetComponentInChildren<SpriteRenderer>();
        canUse = true;
        teleports = new List<UO_RandomTeleport>(FindObjectsOfType<UO_RandomTeleport>());
        teleports.Remove(this);
        SR.color = Condition(null) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.2f);
    }

    public override bool Condition(Creature t)
    {
        return (canUse && teleports != null && teleports.Count > 0);
    }

    public override void OnUse()
    {
        int rnd = teleports.Count == 1 ? 0 : Random.Range(0, teleports.Count);
        target.transform.position = teleports[rnd].transform.position;
        teleports[rnd].ResetTeleport();
        Destroy(Instantiate(particles, target.transform.position, Quaternion.identity), 3);
        ResetTeleport();
    }

    public void ResetTeleport()
    {
        StopAllCoroutines();
        StartCoroutine(Activation());
    }

    IEnumerator Activation()
    {
        canUse = false;
        SR.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
        // Alpha rises by 0.15% of the remaining gap each frame, going from 0.2 to 0.7 in about 654
        // frames, roughly 11 s at 60 fps, so the cooldown depends on frame rate.
        while (SR.color.a < 0.7f)
        {
            SR.color = Color.Lerp(SR.color, Color.white, 0.0015f);
            yield return null;
        }
        canUse = true;
    }
}

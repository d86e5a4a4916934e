using UnityEngine;

/// <summary>
/// The paladin throws his hammer (a PaladinHummer that flies at the player and comes back) and
/// holds up his shield until it returns, the only boss whose block counts (Creature.SetDamage).
/// </summary>
public class BossAI_Paladin : BossAI
{
    public PaladinHummer hummer;

    bool hummerOut;
    float nextHummer;

    /// <summary>
    /// The throw while the target keeps out of reach, and the shield while the hammer is away.
    /// Returns true when it took this tick's action.
    /// </summary>
    internal bool HummerSkill(float dist, bool visible)
    {
        if (hummerOut)
        {
            // A broken block stays down for shieldCD.
            if (!anim.GetBool("Block") && Time.time > shieldCD)
                Block(true);

            Vector2 diff = _target.position - myTransform.position;
            if (dist > _creature.attackDistance + _creature.attackRange)
                MoveMain(_target.position, diff.sqrMagnitude);
            else
                rigid.velocity = Vector2.zero;
            Rotate(diff);
            return true;
        }

        if (hummer != null && visible && Time.time > nextHummer && dist > (_creature.attackDistance + _creature.attackRange) * 2f)
        {
            hummerOut = true;
            rigid.velocity = Vector2.zero;
            hummer.parent = myTransform;
            hummer.transform.position = myTransform.position;
            hummer.gameObject.SetActive(true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// The hammer is back in hand: the shield goes down and the next throw waits.
    /// </summary>
    public void HummerSkillEvent()
    {
        hummerOut = false;
        nextHummer = Time.time + 6f;
        Block(false);
    }

    public override void OnDeath()
    {
        base.OnDeath();

        if (hummer != null)
            hummer.gameObject.SetActive(false);
        hummerOut = false;
    }
}

/*
 * Opens the sell screen through GameManager when used. Use is allowed only while the NPC under
 * this object's root is in the Human faction, and the parent controller turns to face a player
 * standing in range.
 */
using UnityEngine;

public class UO_Shop : IUO
{
    private GameManager GM;
    private Controller ctrl;
    private NPC npc;
    
    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        ctrl = GetComponentInParent<Controller>();
        npc = transform.root.GetComponentInChildren<NPC>();
    }

    public override bool Condition(Creature t)
    {
        return npc.faction == c.Factions.Human;
    }

    public override void OnStay()
    {
        if (target != null && ctrl != null)
        {
            ctrl.Rotate(target.transform.position - transform.parent.position);
        }
    }

    public override void OnUse()
    {
        GM.DisplaySell();
    }
}

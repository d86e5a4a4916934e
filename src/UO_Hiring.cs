/*
 * Lets the player hire the creature under this object's root by passing the parent controller's
 * creature to GameManager.SelectHiringPet. Use is allowed only while that creature's faction is
 * Human, whoever the user is. The controller faces a player in range, and otherwise keeps the
 * direction captured at Initialize.
 */
using UnityEngine;

public class UO_Hiring : IUO
{
    private GameManager GM;
    private Controller ctrl;
    private Creature npc;

    private Vector3 defaulRotation;

    public override void Initialize()
    {
        GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
        ctrl = GetComponentInParent<Controller>();
        npc = transform.root.GetComponentInChildren<Creature>();
        defaulRotation = transform.right;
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

    void Update()
    {
        if (target == null && ctrl != null)
            ctrl.Rotate(defaulRotation);
    }

    public override void OnUse()
    {
        GM.SelectHiringPet(ctrl._creature);
    }

}

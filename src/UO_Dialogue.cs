/*
 * Lets the player start a conversation with the parent NPC through the scene's DialogueSystem. Use
 * is refused while the NPC fights, while a dialogue is already shown, or when dialogueIndex falls
 * outside Nodes. The NPC faces a player in range and turns back to its starting direction once no
 * one is there; leaving the trigger closes the dialogue.
 */
using UnityEngine;

public class UO_Dialogue : IUO 
{

    private NPC npc;
    private Controller ctrl;
    private DialogueSystem DS;

    public Vector3 defaulRotation;
    public bool useDefRotation = true;

    public override void Initialize()
    {
        DS = FindObjectOfType<DialogueSystem>();
        npc = GetComponentInParent<NPC>();
        ctrl = npc.GetComponent<Controller>();
        defaulRotation = transform.right;
    }

    private void Update()
    {
        if (target == null && ctrl != null && useDefRotation)
            ctrl.Rotate(defaulRotation);
    }

    public override bool Condition(Creature t)
    {
        return !npc.atFight && !DS.show &&
            npc.dialogueIndex >= 0 &&
            npc.dialogueIndex < npc.Nodes.Length;
    }

    public override void OnStay()
    {
        if (target)
            ctrl.Rotate(target.transform.position - ctrl.transform.position);
    }

    public override void OnUse()
    {
        SetTarget();
        DS.StartDialogue();
    }

    public override void OnExit()
    {
        CloseDialogue();
    }


    public void SetTarget()
    {
        DS.target = npc;
    }

    public void CloseDialogue()
    {
        DS.CloseDialog(npc);
    }
}

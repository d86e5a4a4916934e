/*
 * A non-player creature that carries its dialogue data and hands its per-frame work to an AI
 * controller. Nodes and dialogueIndex choose the line shown when a conversation starts. Death
 * clears the player's target if it points here, spawns blood and destroys the object.
 */
using UnityEngine;

public class NPC : Creature
{
    [Header("NPC")]
    public bool atFight;
    public int dialogueIndex;

    public string Dialogue;
    public DialogueNode[] Nodes;

    PlayerController PC;

    public GameObject RangeObj;
    public GameObject WeaponRightHandSprite;

    void Awake()   
    {
        Init();
    }

    public void Staing(){}

    void Update()
    {
        ((AIController)ctrl).UpdateTick();
    }

    void FixedUpdate()
    {
        ((AIController)ctrl).FixedUpdateTick();
    }

    public override void Death()
    {
        if (GameManager.Instance.playerChar && GameManager.Instance.playerChar.GetComponent<PlayerController>().playerTarget == this)
        {
            GameManager.Instance.playerChar.GetComponent<PlayerController>().playerTarget = null;
        }

        CreateBlood();

        Destroy(gameObject);
    }
}

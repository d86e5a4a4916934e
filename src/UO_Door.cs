/*
 * Door toggling between its Opened and Closed objects on each use unless needKey is set; while
 * locked, every OnStay hands its UsableObject to GameManager.CheckIUO. The visuals keep their
 * scene state until the first use.
 */
using UnityEngine;

public class UO_Door : IUO 
{
    private bool opened = false;
    public bool needKey = false;
    public GameObject Opened;
    public GameObject Closed;

    private GameManager GM;

    public override void Initialize()
    {
        GM = FindObjectOfType<GameManager>();
    }

    public override bool Condition(Creature t)
    {
        return !needKey;
    }

    public override void OnStay()
    {
        if(!Condition(null)) GM.CheckIUO(UO);
    }

    public override void OnUse()
    {
        if (!needKey)
        {
            opened = !opened;
            UpdateDoor();
        }
    }

    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);
    }
}

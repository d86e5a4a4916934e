/*
 * Shows a help entry when used; an empty tutorialID is replaced at Initialize by a random pick
 * from randomTutorials.
 */
using UnityEngine;

public class UO_TableTutorial : IUO 
{
    public string tutorialID;
    public string[] randomTutorials;

    private bool inRange = false;

    public override void Initialize()
    {
        if (tutorialID == string.Empty)
            tutorialID = randomTutorials[Random.Range(0, randomTutorials.Length)];
    }

    public override void OnUse()
    {
        GameManager.Instance.HelpShow(tutorialID);
    }
}

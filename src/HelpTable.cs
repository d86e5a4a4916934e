/*
 * Declares only fields: a tutorial ID, random tutorials, a GameManager and a range flag.
 */
using UnityEngine;

public class HelpTable : MonoBehaviour
{
    public string tutorialID;
    private GameManager GM;

    public string[] randomTutorials;
    private bool inRange;
}

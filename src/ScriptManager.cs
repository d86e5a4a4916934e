using UnityEngine;

/// <summary>
/// Base of the per-location scripts. The tutorial panel (TutorialNew) finds it in the scene and
/// calls EndOfTutorial when its last page is closed; a location script overrides it to move on.
/// </summary>
public class ScriptManager : MonoBehaviour {

    public virtual void EndOfTutorial() {
    }
}

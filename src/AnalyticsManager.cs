using UnityEngine;

/// <summary>
/// Stands where an analytics service was used. No service is available, so nothing is sent: the
/// run time and the kill count it is given are kept here and written to the log.
/// </summary>
public class AnalyticsManager : MonoBehaviour {

    public float startTime;
    public int killedMobs;

    /// <summary>
    /// Called by GameManager on the first floor of a run. The count starts again from zero.
    /// </summary>
    public void StartTimer() {
        startTime = Time.time;
        killedMobs = 0;
        Debug.Log("Analytics: run started at " + startTime.ToString("F1") + " s");
    }

    public void OnKillingMob(Mob mob) {
        killedMobs++;
        Debug.Log("Analytics: killed " + mob.creatureID + " (" + killedMobs + " this run, " + (Time.time - startTime).ToString("F1") + " s into the run)");
    }
}

using UnityEngine;

/// <summary>
/// Plays sound effects. The engine stand-in has no audio output, so a clip is accepted and nothing
/// is heard. Callers use the controller's own position as the position of 2D sounds, so it sits
/// with the camera (on the camera prefab) and lives as long as the camera does.
/// </summary>
public class SFXController : MonoBehaviour {

    public static SFXController Instance;

    /// <summary>
    /// Click sound of menu buttons that have no sound of their own.
    /// </summary>
    public AudioClip DefMenuSound;

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// position is where the sound comes from; it defaults to the origin.
    /// </summary>
    public void PlaySFX(AudioClip clip, Vector3 position = default(Vector3)) {
    }
}

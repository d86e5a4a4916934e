using UnityEngine;

/// <summary>
/// Background music. It is a child of the camera prefab, which the first scene instantiates, and
/// it keeps that camera across scene loads, so the state chosen in one scene is still there in the
/// next: a new floor only picks music while the state is NONE. The engine stand-in has no audio
/// output, so only the state is kept.
/// </summary>
public class MusicController : MonoBehaviour {

    public enum MUSIC_STATE { NONE, MAIN_MENU, DUNGEON, BOSS, CAMP, DUNGEON_EVENT }

    public static MusicController Instance;

    public MUSIC_STATE MusicState = MUSIC_STATE.NONE;

    void Awake() {
        Instance = this;
        // DontDestroyOnLoad works on root objects, so the whole camera is kept.
        DontDestroyOnLoad(transform.root.gameObject);
    }

    /// <summary>
    /// Called when a scene takes over a controller that already exists.
    /// </summary>
    public void Init() {
        Instance = this;
    }

    public void ChangeState(MUSIC_STATE state) {
        MusicState = state;
    }
}

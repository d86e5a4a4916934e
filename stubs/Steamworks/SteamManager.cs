// Plain stand-in for the SteamManager helper script that comes with Steamworks.NET: it reports Steam as
// initialized, and its Update runs the Steam callbacks each frame. It creates itself (on a DontDestroyOnLoad
// object) the first time the game asks whether Steam is initialized.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    public static bool Initialized
    {
        get
        {
            if (!instance)
            {
                var go = new GameObject("SteamManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SteamManager>();
            }
            return true;
        }
    }

    void Awake()
    {
        if (!instance)
            instance = this;
    }

    void Update()
    {
        Steamworks.CallbackQueue.Run();
    }
}

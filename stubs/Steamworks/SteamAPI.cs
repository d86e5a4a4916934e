// Plain stand-in for Steamworks.NET (the Steam client API): Steam cannot be reached here, so these types keep
// what the game tells them in memory and answer as a logged-in Steam client would. Only the members the
// game's scripts call.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool IsShutDown { get; private set; }

        public static void Shutdown()
        {
            IsShutDown = true;
        }
    }

    public static class SteamUtils
    {
        /// <summary>The stand-in's app id (there is no Steam app behind it).</summary>
        public static AppId_t GetAppID() => new AppId_t(1);
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator uint(AppId_t id) => id.m_AppId;
    }

    /// <summary>A game id made from an app id.</summary>
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t appId)
        {
            m_GameID = appId.m_AppId;
        }

        public static explicit operator ulong(CGameID id) => id.m_GameID;
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }
}

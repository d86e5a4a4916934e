// Plain stand-in for Steamworks.NET: SteamUserStats keeps the achievements in memory (there is no Steam
// account behind it) and answers each request through the registered callbacks, with this game's id
// and k_EResultOK, on the next run of the frame loop.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new();
        static readonly List<string> unstored = new();

        static ulong GameID => (ulong)new CGameID(SteamUtils.GetAppID());

        public static bool RequestCurrentStats()
        {
            CallbackQueue.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>Stores the stats: answers with UserStatsStored_t, and with UserAchievementStored_t for each
        /// achievement set since the last store.</summary>
        public static bool StoreStats()
        {
            CallbackQueue.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
            foreach (string name in unstored)
                CallbackQueue.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
            unstored.Clear();
            return true;
        }

        public static bool SetAchievement(string name)
        {
            if (achieved.Add(name))
                unstored.Add(name);
            return true;
        }

        public static bool GetAchievement(string name, out bool isAchieved)
        {
            isAchieved = achieved.Contains(name);
            return true;
        }

        /// <summary>"name" gives the achievement's id; other attributes are empty.</summary>
        public static string GetAchievementDisplayAttribute(string name, string key) =>
            key == "name" ? name : string.Empty;
    }
}

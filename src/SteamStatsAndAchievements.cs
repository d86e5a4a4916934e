using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton that requests the user's Steam stats, unlocks achievements by API name and logs
/// Steam's replies. Only the first instance enabled while Steam is initialized becomes Instance and
/// gets callbacks.
/// </summary>
class SteamStatsAndAchievements : MonoBehaviour {
	Steamworks.CGameID m_GameID;

	bool m_bRequestedStats;
	bool m_bStatsValid;
	bool m_bStoreStats;

	float m_flGameFeetTraveled;
	float m_ulTickCountGameStart;
	double m_flGameDurationSeconds;

	int m_nTotalGamesPlayed;
	int m_nTotalNumWins;
	int m_nTotalNumLosses;
	float m_flTotalFeetTraveled;
	float m_flMaxFeetTraveled;
	float m_flAverageSpeed;

	protected Steamworks.Callback<Steamworks.UserStatsReceived_t> m_UserStatsReceived;
	protected Steamworks.Callback<Steamworks.UserStatsStored_t> m_UserStatsStored;
	protected Steamworks.Callback<Steamworks.UserAchievementStored_t> m_UserAchievementStored;
	
	public static SteamStatsAndAchievements Instance;

	/// <summary>
	/// The first string is the API name passed to SetAchievement and must match the IDs used by
	/// callers such as Building. Names and descriptions start empty and are filled from Steam once
	/// stats arrive.
	/// </summary>
	private Achievement_t[] m_Achievements = new Achievement_t[] {
		new Achievement_t("CgkIzsr18IICEAIQIA",	"Archmage",         string.Empty),
	    new Achievement_t("CgkIzsr18IICEAIQGw","Ashes and Bones",string.Empty),
		new Achievement_t("CgkIzsr18IICEAIQEw","At any cost",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQIg","Banker",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQGA","Battle Tempering",		string.Empty),
		new Achievement_t("CgkIzsr18IICEAIQHQ","Big Pockets",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQLQ","Blade of Justice",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQGQ","Carrying Death",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQAQ","Devourer of Hearts",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQAg","Devourer of Souls",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQAw","Devourer of Worlds",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQHw","Elite Archer",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQGg","Fear of Deeps",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQEA","First Blood",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQBA","Giant Killer",		string.Empty), 
        new Achievement_t("CgkIzsr18IICEAIQBg","Godslayer",		string.Empty), 
		new Achievement_t("CgkIzsr18IICEAIQIw","Golden Mountains",		string.Empty), 
		new Achievement_t("CgkIzsr18IICEAIQHA","Housewifely",		string.Empty), 
        new Achievement_t("CgkIzsr18IICEAIQDA","Iro Fist",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQBw","Iron Skin",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQDQ","Iron Willpower",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQFA","Just For Lulz",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQHg","Legendary Warrior",		string.Empty),
		new Achievement_t("CgkIzsr18IICEAIQJQ","Miner",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQBQ","Monsters Fighter",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQAA","Paladin",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQIQ","Pocket Money",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQEQ","Professional",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQEg","Spring Clean",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQDw","Throught Copper Pipes",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQFg","Tomb Raider",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQJA","Underground King",		string.Empty),
        new Achievement_t("CgkIzsr18IICEAIQFw","WarmUp",		string.Empty)
	};

	// Achievement names should be the same values as our achievements' API names,
	// to get the achievements' friendly names we use the
	// GetAchievementDisplayAttribute function
	private class Achievement_t
	{
		public string m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement
		/// </summary>
		/// <param name="achievementID">
		/// Achievement ID is the API Name of your achievement
		/// The API Name can be found in "Edit Steamworks Settings"->"Stats and Achievements"->"Click on an Achievement"
		/// It is a field called "API Name" 
		/// </param>
		/// <param name="name">Name of the achievement</param>
		/// <param name="desc">Description of the achievement</param>
		public Achievement_t(string achievementID, string name, string desc)
		{
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}

	void OnEnable()
	{
		// A second component, or one enabled before Steam is initialized, returns here. It
		// registers no callbacks and starts no polling.
		if (!SteamManager.Initialized || Instance != null)
			return;

		Instance = this;

		// Cache the GameID for use in the Callbacks
		m_GameID = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());

		// The callbacks are held in fields so they stay registered for this component's lifetime.
		m_UserStatsReceived = Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Steamworks.Callback<Steamworks.UserAchievementStored_t>.Create(OnAchievementStored);

		// These need to be reset to get the stats upon an Assembly reload in the Editor.
		m_bRequestedStats = false;
		m_bStatsValid = false;	

		// Polls once per second while this component stays active.
		StartCoroutine (EvaluateAchievements ());

	}

	IEnumerator EvaluateAchievements()
	{
		while (true) 
		{
			RunUpdate ();
			yield return new WaitForSeconds (1f);
		
		}
	}

	void RunUpdate()
	{
		if (!SteamManager.Initialized)
			return;

		// Requests stats once. If RequestCurrentStats returns false, the request is retried on the
		// next one-second tick.
		if (!m_bRequestedStats)
		{
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = Steamworks.SteamUserStats.RequestCurrentStats();

			// This function should only return false if we weren't logged in, and we already checked that.
			// But handle it being false again anyway, just ask again later.
			m_bRequestedStats = bSuccess;
		}
			
		// Set by UnlockAchievement. It is cleared only when StoreStats succeeds, so a failed store
		// is retried each tick.
		if (m_bStoreStats)
		{
			// one or more stats changed
			
			bool bSuccess = Steamworks.SteamUserStats.StoreStats();
			// If this failed, we never sent anything to the server, try
			// again later.
			m_bStoreStats = !bSuccess;
		}
	}

    //-----------------------------------------------------------------------------
    // Purpose: Unlock this achievement
    //-----------------------------------------------------------------------------
    static private void UnlockAchievement(Achievement_t achievement)
    {
        // Marked locally before calling Steam, so the public overload skips this entry from now on
        // even if SetAchievement fails.
        achievement.m_bAchieved = true;

        // mark it down
        Steamworks.SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        // Store stats end of frame
        Steamworks.SteamUserStats.StoreStats();

		// Flags a retry through RunUpdate in addition to the immediate StoreStats call.
		if (Instance) {
			Instance.m_bStoreStats = true;
		}
			
    }

    //-----------------------------------------------------------------------------
    // Purpose: Unlock this achievement
    //-----------------------------------------------------------------------------
    static public void UnlockAchievement(string achievementID)
    {
		// Any exception is swallowed, so the call does nothing when Instance is null, for example
		// when Steam was not initialized.
		try
		{
			foreach (Achievement_t achievement in Instance.m_Achievements)
			{
				// Entries already achieved are skipped, so repeated calls with the same ID reach
				// Steam only once. An unknown ID does nothing.
				if (achievement.m_bAchieved)
					continue;

				// Ordinal, case-sensitive match. Only the first matching entry is unlocked.
				if (achievement.m_eAchievementID == achievementID)
				{
					UnlockAchievement(achievement);
					return;
				}
			}
		}
		catch { }
    }

    //-----------------------------------------------------------------------------
    // Purpose: We have stats data from Steam. It is authoritative, so update
    //			our data with those results now.
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived(Steamworks.UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (Steamworks.EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                m_bStatsValid = true;

                // load achievements
                foreach (Achievement_t ach in m_Achievements)
                {
                    // Overwrites the local achieved flags with Steam's, so achievements unlocked
                    // in earlier sessions are skipped by UnlockAchievement. Before this arrives
                    // every flag is false.
                    bool ret = Steamworks.SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
                        // The display strings replace the empty constructor values only when
                        // GetAchievement succeeded.
                        ach.m_strName = Steamworks.SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = Steamworks.SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Our stats data was stored!
    //-----------------------------------------------------------------------------
    private void OnUserStatsStored(Steamworks.UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (Steamworks.EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (Steamworks.EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                Steamworks.UserStatsReceived_t callback = new Steamworks.UserStatsReceived_t();
                // Re-reading with a synthetic OK result reloads the achieved flags from Steam
                // after it reverted values.
                callback.m_eResult = Steamworks.EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }


    //-----------------------------------------------------------------------------
    // Purpose: An achievement was stored
    //-----------------------------------------------------------------------------
    private void OnAchievementStored(Steamworks.UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A max progress of 0 means a full unlock. Otherwise this reports partial progress.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}

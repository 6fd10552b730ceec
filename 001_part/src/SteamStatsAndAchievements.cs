/*
 * Keeps a set of Steam user stats as integer flags and turns those flags into Steam achievements.
 * Game code sets flags through UnlockAch and UnlockTip. Each frame, Update derives the two
 * aggregate flags and asks Steam once for the current stats. After OnUserStatsReceived marks the
 * stats valid, Update unlocks every pending achievement whose flag is nonzero, then writes all
 * stats back with StoreStats when something changed. The callbacks registered in OnEnable ignore
 * other games by comparing against the cached game ID, and an invalid-parameter store result
 * re-runs the received handler to reload Steam's values.
 */
using UnityEngine;
using Steamworks;
using System;

class SteamStatsAndAchievements : MonoBehaviour
{
    /// <summary>
    /// Member names are used verbatim, through ToString, both as the switch labels in Update and as
    /// the Steam achievement API names, so a renamed member must also be renamed on Steam.
    /// </summary>
    private enum Achievement : int
    {
        ACH_LVL00,
        ACH_LVL01,
        ACH_LVL02,
        ACH_LVL03,
        ACH_LVL04,
        ACH_LVL05,
        ACH_LVL06,
        ACH_DIVA01,
        ACH_DIVA02,
        ACH_DIVA03,
        ACH_DIVA04,
        ACH_DIVA05,
        ACH_DIVAALL,
        ACH_TIPSALL
    };

    // Our GameID
    private CGameID m_GameID;

    // Our current statistics values
    private bool m_bRequestedStats;
    /// <summary>
    /// Set only by a successful stats callback for this game; until then Update skips the unlock
    /// and store steps.
    /// </summary>
    private bool m_bStatsValid;
    /// <summary>
    /// Set by UnlockAchievement and UnlockTip. Update clears it only when StoreStats returns true,
    /// so a failed store is attempted again on the next frame.
    /// </summary>
    private bool m_bStoreStats;
    private float m_flGameFeetTraveled;
    private float m_ulTickCountGameStart;
    private double m_flGameDurationSeconds;

    /// <summary>
    /// Progress flags, 0 or 1 when set through UnlockAch and UnlockTip. Each one mirrors the Steam
    /// stat of the same name without the prefix, is loaded from that stat in OnUserStatsReceived
    /// and is written back to it in Update.
    /// </summary>
    private int m_LVL00;
    private int m_LVL01;
    private int m_LVL02;
    private int m_LVL03;
    private int m_LVL04;
    private int m_LVL05;
    private int m_LVL06;
    private int m_DIVA01;
    private int m_DIVA02;
    private int m_DIVA03;
    private int m_DIVA04;
    private int m_DIVA05;
    private int m_DIVAALL;
    private int m_TIP01;
    private int m_TIP02;
    private int m_TIP03;
    private int m_TIP04;
    private int m_TIP05;
    private int m_TIP06;
    private int m_TIP07;
    private int m_TIP08;
    private int m_TIP09;
    private int m_TIP10;
    private int m_TIPSALL;

    private void Awake()
    {
        // Keeps this component and its flags alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    void OnEnable()
    {
        // Without Steam, no callbacks are registered, m_GameID stays default and the stats are
        // never marked valid.
        if (!SteamManager.Initialized)
            return;

        // Cache the GameID for use in the Callbacks
        m_GameID = new CGameID(SteamUtils.GetAppID());

        // These handlers deliver Steam's async results; OnUserStatsReceived is the only place
        // m_bStatsValid becomes true.
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

        // These need to be reset to get the stats upon an Assembly reload in the editor.
        m_bRequestedStats = false;
        m_bStatsValid = false;
    }

    /// <summary>
    /// One entry per Achievement member (14 in all). The names here are placeholders that
    /// OnUserStatsReceived replaces with Steam's display strings when the lookup succeeds.
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[] {
        new Achievement_t(Achievement.ACH_LVL00, "Dream", ""),
        new Achievement_t(Achievement.ACH_LVL01, "Cave", ""),
        new Achievement_t(Achievement.ACH_LVL02, "Ruins", ""),
        new Achievement_t(Achievement.ACH_LVL03, "Forest", ""),
        new Achievement_t(Achievement.ACH_LVL04, "Cemitery", ""),
        new Achievement_t(Achievement.ACH_LVL05, "Desert", ""),
        new Achievement_t(Achievement.ACH_LVL06, "Void", ""),
        new Achievement_t(Achievement.ACH_DIVA01, "Meeting the Doctor", ""),
        new Achievement_t(Achievement.ACH_DIVA02, "Doubts",""),
        new Achievement_t(Achievement.ACH_DIVA03, "Struggles", ""),
        new Achievement_t(Achievement.ACH_DIVA04, "Final doubts", ""),
        new Achievement_t(Achievement.ACH_DIVA05, "Going home", ""),
        new Achievement_t(Achievement.ACH_DIVAALL, "Great patient", ""),
        new Achievement_t(Achievement.ACH_TIPSALL, "Writter", "")
    };

    private void Update()
    {
        // Runs before the Steam check so the aggregates update even offline, e.g. UnlockAch(8)
        // through UnlockAch(12) set all five DIVA flags, the sum reaches 5 and m_DIVAALL becomes
        // 1.
        if (m_DIVA01 + m_DIVA02 + m_DIVA03 + m_DIVA04 + m_DIVA05 >= 5)
        {
            m_DIVAALL = 1;
        }
        // Same rule for tips: all ten TIP flags at 1 give a sum of 10 and set m_TIPSALL.
        if (m_TIP01 + m_TIP02 + m_TIP03 + m_TIP04 + m_TIP05 + m_TIP06 + m_TIP07 + m_TIP08 + m_TIP09 + m_TIP10 >= 10)
        {
            m_TIPSALL = 1;
        }
        if (!SteamManager.Initialized)
            return;

        if (!m_bRequestedStats)
        {
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // On a false return the flag stays unset, so the request is sent again on the next
            // frame.
            bool bSuccess = SteamUserStats.RequestCurrentStats();
            m_bRequestedStats = bSuccess;
        }

        // Waits for OnUserStatsReceived; before that, local flags could overwrite achievements
        // Steam already holds.
        if (!m_bStatsValid)
            return;

        foreach (Achievement_t achievement in m_Achievements)
        {
            // Skipping achieved entries keeps SetAchievement from being called again every frame
            // once an achievement is unlocked.
            if (achievement.m_bAchieved)
                continue;

            // The enum name selects the flag to test; an achievement whose flag is zero stays
            // pending and is checked again next frame.
            switch (achievement.m_eAchievementID.ToString())
            {
                case "ACH_LVL00":
                    if (m_LVL00 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_LVL01":
                    if (m_LVL01 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_LVL02":
                    if (m_LVL02 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_LVL03":
                    if (m_LVL03 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_LVL04":
                    if (m_LVL04 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_LVL05":
                    if (m_LVL05 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_LVL06":
                    if (m_LVL06 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_DIVA01":
                    if (m_DIVA01 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_DIVA02":
                    if (m_DIVA02 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_DIVA03":
                    if (m_DIVA03 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_DIVA04":
                    if (m_DIVA04 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_DIVA05":
                    if (m_DIVA05 != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_DIVAALL":
                    if (m_DIVAALL != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
                case "ACH_TIPSALL":
                    if (m_TIPSALL != 0)
                    {
                        UnlockAchievement(achievement);
                    }
                    break;
            }
        }

        // Runs in the same frame as any unlock above, since UnlockAchievement sets m_bStoreStats
        // before this check.
        if (m_bStoreStats)
        {
            // All 24 stats are written each time, not just the changed ones.
            SteamUserStats.SetStat("LVL00", m_LVL00);
            SteamUserStats.SetStat("LVL01", m_LVL01);
            SteamUserStats.SetStat("LVL02", m_LVL02);
            SteamUserStats.SetStat("LVL03", m_LVL03);
            SteamUserStats.SetStat("LVL04", m_LVL04);
            SteamUserStats.SetStat("LVL05", m_LVL05);
            SteamUserStats.SetStat("LVL06", m_LVL06);
            SteamUserStats.SetStat("DIVA01", m_DIVA01);
            SteamUserStats.SetStat("DIVA02", m_DIVA02);
            SteamUserStats.SetStat("DIVA03", m_DIVA03);
            SteamUserStats.SetStat("DIVA04", m_DIVA04);
            SteamUserStats.SetStat("DIVA05", m_DIVA05);
            SteamUserStats.SetStat("DIVAALL", m_DIVAALL);
            SteamUserStats.SetStat("TIP01", m_TIP01);
            SteamUserStats.SetStat("TIP02", m_TIP02);
            SteamUserStats.SetStat("TIP03", m_TIP03);
            SteamUserStats.SetStat("TIP04", m_TIP04);
            SteamUserStats.SetStat("TIP05", m_TIP05);
            SteamUserStats.SetStat("TIP06", m_TIP06);
            SteamUserStats.SetStat("TIP07", m_TIP07);
            SteamUserStats.SetStat("TIP08", m_TIP08);
            SteamUserStats.SetStat("TIP09", m_TIP09);
            SteamUserStats.SetStat("TIP10", m_TIP10);
            SteamUserStats.SetStat("TIPSALL", m_TIPSALL);
            bool bSuccess = SteamUserStats.StoreStats();
            // Cleared only on success; a false return leaves the flag set so the whole write
            // repeats next frame.
            m_bStoreStats = !bSuccess;
        }

    }

    /// <summary>
    /// Maps 1–7 to the LVL00–LVL06 flags and 8–12 to DIVA01–DIVA05 (e.g. 9 sets m_DIVA02); any
    /// other value does nothing. It only sets the flag; the matching achievement is unlocked, and
    /// the store scheduled, by a later Update once the stats are valid.
    /// </summary>
    public void UnlockAch(int value)
    {
        switch (value)
        {
            case 1:
                m_LVL00 = 1;
                break;
            case 2:
                m_LVL01 = 1;
                break;
            case 3:
                m_LVL02 = 1;
                break;
            case 4:
                m_LVL03 = 1;
                break;
            case 5:
                m_LVL04 = 1;
                break;
            case 6:
                m_LVL05 = 1;
                break;
            case 7:
                m_LVL06 = 1;
                break;
            case 8:
                m_DIVA01 = 1;
                break;
            case 9:
                m_DIVA02 = 1;
                break;
            case 10:
                m_DIVA03 = 1;
                break;
            case 11:
                m_DIVA04 = 1;
                break;
            case 12:
                m_DIVA05 = 1;
                break;
        }
    }

    /// <summary>
    /// Maps 1–10 to TIP01–TIP10 and schedules a store; any other value does nothing. No tip has its
    /// own achievement, only the TIPSALL aggregate does.
    /// </summary>
    public void UnlockTip(int value)
    {
        switch (value)
        {
            case 1:
                m_TIP01 = 1;
                m_bStoreStats = true;
                break;
            case 2:
                m_TIP02 = 1;
                m_bStoreStats = true;
                break;
            case 3:
                m_TIP03 = 1;
                m_bStoreStats = true;
                break;
            case 4:
                m_TIP04 = 1;
                m_bStoreStats = true;
                break;
            case 5:
                m_TIP05 = 1;
                m_bStoreStats = true;
                break;
            case 6:
                m_TIP06 = 1;
                m_bStoreStats = true;
                break;
            case 7:
                m_TIP07 = 1;
                m_bStoreStats = true;
                break;
            case 8:
                m_TIP08 = 1;
                m_bStoreStats = true;
                break;
            case 9:
                m_TIP09 = 1;
                m_bStoreStats = true;
                break;
            case 10:
                m_TIP10 = 1;
                m_bStoreStats = true;
                break;
        }
    }


    //-----------------------------------------------------------------------------
    // Purpose: Unlock this achievement
    //-----------------------------------------------------------------------------
    private void UnlockAchievement(Achievement_t achievement)
    {
        // Achievement_t is a class, so this changes the shared array entry that Update's skip
        // check reads.
        achievement.m_bAchieved = true;

        // The enum name is the Steam API name; the change reaches Steam's servers only through the
        // StoreStats call that m_bStoreStats triggers.
        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        m_bStoreStats = true;
    }

    //-----------------------------------------------------------------------------
    // Purpose: We have stats data from Steam. It is authoritative, so update
    //			our data with those results now.
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        // Also reached directly from OnUserStatsStored, so this check covers both paths.
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // Any other result leaves m_bStatsValid false and m_bRequestedStats set, so Update
            // sends no new request until OnEnable resets it.
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                // The reads below overwrite the local flags with Steam's values, so a flag set
                // locally before this callback arrives is replaced by the stored one.
                m_bStatsValid = true;

                // load achievements
                foreach (Achievement_t ach in m_Achievements)
                {
                    // The out argument writes straight into the shared Achievement_t, so
                    // achievements already unlocked on Steam are skipped by Update.
                    if (SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved))
                    {
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        // On failure the entry keeps its placeholder name and m_bAchieved is
                        // whatever the call wrote.
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID +
                            "\nIs it registered in the Steam Partner site?");
                    }
                }

                //load stats
                SteamUserStats.GetStat("LVL00", out m_LVL00);
                SteamUserStats.GetStat("LVL01", out m_LVL01);
                SteamUserStats.GetStat("LVL02", out m_LVL02);
                SteamUserStats.GetStat("LVL03", out m_LVL03);
                SteamUserStats.GetStat("LVL04", out m_LVL04);
                SteamUserStats.GetStat("LVL05", out m_LVL05);
                SteamUserStats.GetStat("LVL06", out m_LVL06);
                SteamUserStats.GetStat("DIVA01", out m_DIVA01);
                SteamUserStats.GetStat("DIVA02", out m_DIVA02);
                SteamUserStats.GetStat("DIVA03", out m_DIVA03);
                SteamUserStats.GetStat("DIVA04", out m_DIVA04);
                SteamUserStats.GetStat("DIVA05", out m_DIVA05);
                SteamUserStats.GetStat("DIVAALL", out m_DIVAALL);
                SteamUserStats.GetStat("TIP01", out m_TIP01);
                SteamUserStats.GetStat("TIP02", out m_TIP02);
                SteamUserStats.GetStat("TIP03", out m_TIP03);
                SteamUserStats.GetStat("TIP04", out m_TIP04);
                SteamUserStats.GetStat("TIP05", out m_TIP05);
                SteamUserStats.GetStat("TIP06", out m_TIP06);
                SteamUserStats.GetStat("TIP07", out m_TIP07);
                SteamUserStats.GetStat("TIP08", out m_TIP08);
                SteamUserStats.GetStat("TIP09", out m_TIP09);
                SteamUserStats.GetStat("TIP10", out m_TIP10);
                SteamUserStats.GetStat("TIPSALL", out m_TIPSALL);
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
    private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				// Both fields are set so the handler's game-ID and result checks pass and the
				// reload runs.
				callback.m_eResult = EResult.k_EResultOK;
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
	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// A zero maximum marks a plain unlock; a nonzero one reports progress toward an
			// achievement as current and maximum values.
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

	/// <summary>
	/// Held in fields so the registered handlers stay referenced while this component exists.
	/// </summary>
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;

	/// <summary>
	/// A class rather than a struct, so changes made through foreach variables and out arguments
	/// persist in m_Achievements.
	/// </summary>
	private class Achievement_t
	{
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
		/// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string desc)
		{
			// m_bAchieved starts false; OnUserStatsReceived sets it from Steam and
			// UnlockAchievement sets it true.
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}
}

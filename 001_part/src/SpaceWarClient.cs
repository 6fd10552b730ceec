/*
 * Caches the scene's SteamStatsAndAchievements instance when enabled; its GUI callback draws
 * nothing.
 */
using UnityEngine;
using Steamworks;

class SpaceWarClient : MonoBehaviour
{
	private SteamStatsAndAchievements m_StatsAndAchievements;

    void OnEnable()
    {
        m_StatsAndAchievements = FindObjectOfType<SteamStatsAndAchievements>();
    }

	void OnGUI()
	{
	}
}

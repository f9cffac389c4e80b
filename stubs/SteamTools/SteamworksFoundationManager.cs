// Stand-in for SteamTools' foundation manager: the game's achievements by index, kept by the
// Steamworks stand-in's in-process Steam.
using System;
using Steamworks;

namespace HeathenEngineering.SteamTools
{
    public class SteamAchievementData
    {
        private readonly int index;

        internal SteamAchievementData(int index)
        {
            this.index = index;
        }

        // Read live, so it turns true as soon as the achievement is unlocked.
        public bool isAchieved
        {
            get
            {
                bool achieved;
                return SteamUserStats.GetAchievement(index, out achieved) && achieved;
            }
        }
    }

    public static class SteamworksFoundationManager
    {
        /// <summary>As with the tool's list of achievements, a negative index throws.</summary>
        public static SteamAchievementData _GetAchievement(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return new SteamAchievementData(index);
        }

        public static void _UnlockAchievement(int index)
        {
            _GetAchievement(index);
            SteamUserStats.SetAchievement(index);
        }

        public static void _StoreStatsAndAchievements()
        {
            SteamUserStats.StoreStats();
        }
    }
}

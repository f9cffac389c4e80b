using System.Collections.Generic;
using Steamworks;
using HeathenEngineering.SteamTools;   // <-- This namespace brings in the SteamTools framework
using UnityEngine;
using UnityEngine.UI;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Works out the score of the finished stage and uploads it to the Steam leaderboard of the
    /// current mode.
    /// </summary>
    public class Leaderboard : Singleton<Leaderboard>
    {
        [Header("Score Status")]
        [SerializeField] private int        m_Score;
        [SerializeField] private List<int>  pointsPerLevelComplete;   

        [SerializeField] private int        deaths;
        [SerializeField] private int        livesGain;
        [SerializeField] private int        saved;
        [SerializeField] private int        LevelTime;
        [SerializeField] private int        PlayerTime;

        [Header("SteamWorks Leaderboard Data")]
        public SteamworksLeaderboardData AdventureData;
        public SteamworksLeaderboardData HardCoreData;
        public SteamworksLeaderboardData TimeForLifeData;

        public static List<string>      fieldNameList = new List<string>()
        {
            "Adventure",
            "HardCore",
            "Time_For_Life",
            "N_de_Mortes",
            "N_de_Saves",
            "N_Vidas_Ganhas",
            "Tempo_Total_GPlay"
        };

        [Header("Leaderboard List")]
        public static LeaderboardEntry_t[]  AdventureLeaderboardEntries;
        public static LeaderboardEntry_t[]  HardCoreLeaderboardEntries;
        public static LeaderboardEntry_t[]  TimeForLifeLeaderboardEntries;

        static SteamLeaderboard_t           s_adventureLeaderboard;
        static SteamLeaderboard_t           s_hardcoreLeaderboard;
        static SteamLeaderboard_t           s_timeForLifeLeaderboard;

        private const ELeaderboardUploadScoreMethod s_leaderboardMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
        private const ELeaderboardDataRequest s_leaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;

        static SteamLeaderboard_t s_currentLeaderboard;
        static bool s_initialized = false;
        // How many of the top global entries the leaderboard screen lists.
        private const int s_leaderboardRows = 10;

        static CallResult<LeaderboardFindResult_t> m_findAdventureResult = new CallResult<LeaderboardFindResult_t>();
        static CallResult<LeaderboardFindResult_t> m_findHardCoreResult = new CallResult<LeaderboardFindResult_t>();
        static CallResult<LeaderboardFindResult_t> m_findTimeForLifeResult = new CallResult<LeaderboardFindResult_t>();
        static CallResult<LeaderboardScoreUploaded_t> m_uploadResult = new CallResult<LeaderboardScoreUploaded_t>();
        static CallResult<LeaderboardScoresDownloaded_t> m_downloadAdventureResult = new CallResult<LeaderboardScoresDownloaded_t>();
        static CallResult<LeaderboardScoresDownloaded_t> m_downloadHardCoreResult = new CallResult<LeaderboardScoresDownloaded_t>();
        static CallResult<LeaderboardScoresDownloaded_t> m_downloadTimeForLifeResult = new CallResult<LeaderboardScoresDownloaded_t>();

        private int m_nLeaderboardEntries;

        public void UpdateStats()
        {

            CalcPlayerScore();

        }

        /// <summary>
        /// Only Adventure, Hardcore and TimeForLife have boards, and any other mode uploads
        /// nothing. With KeepBest, Steam keeps the stored entry unless the new score beats it under
        /// the board's sort order.
        /// </summary>
        public void UpdateScore(int score)
        {
            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                case GameMode.Adventure:

                    AdventureData.UploadScore(score, s_leaderboardMethod);
                    Debug.Log($"Set leaderboard: {AdventureData.leaderboardName} score to: {score} " +
                        $"with instruction to keep the best value (comparing current vs new)");
                    break;
                case GameMode.Hardcore:

                    HardCoreData.UploadScore(score, s_leaderboardMethod);
                    Debug.Log($"Set leaderboard: {HardCoreData.leaderboardName} score to: {score} " +
                        $"with instruction to keep the best value (comparing current vs new)");
                    break;
                case GameMode.TimeForLife:

                    TimeForLifeData.UploadScore(score, s_leaderboardMethod);
                    Debug.Log($"Set leaderboard: {TimeForLifeData.leaderboardName} score to: {score} " +
                        $"with instruction to keep the best value (comparing current vs new)");
                    break;
            }
        }

        /// <summary>
        /// Reads the Stage_ stats, so call it after they are filled for the finished stage.
        /// Adventure example: base 100, 2 lives gained, 1 death and 0 saves give tempScore 100 + 30
        /// = 130, and a score of 30 + 130/2 + 130/1 = 225. The lives bonus counts twice, and
        /// integer division drops remainders.
        /// </summary>
        public void CalcPlayerScore()
        {
            //Resets to the base value every level so it can be re-calculated
            m_Score = 0;

            //Resets the variables so there will be no incorrect multiplying
            deaths      = Singleton<GameManager>.Instance.GameData.Stage_Deaths;
            livesGain   = Singleton<GameManager>.Instance.GameData.Stage_LivesGain;
            saved       = Singleton<GameManager>.Instance.GameData.Stage_Saved;
            // Stage_LevelManager must be set. The cast drops the fraction of BombTimer, so 59.9
            // becomes 59.
            LevelTime   = (int)Singleton<GameManager>.Instance.GameData.Stage_LevelManager.BombTimer;
            PlayerTime  = Singleton<GameManager>.Instance.GameData.Stage_PlayerTime;   

            //Calculates the base value of current lvl and sets all in a single variable
            int tempScore = 0;
            // pointsPerLevelComplete needs at least as many entries as the current level number.
            // In Bonus mode that number is curBonusLevel (17 after Clear), and this loop still
            // runs before the switch returns.
            for (int i = 1; i <= Singleton<GameManager>.Instance.GameData.GetCurLevel(); i++)
            {
                tempScore += pointsPerLevelComplete[i-1];
            }

            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                case GameMode.Adventure:
                    //Adds the value of the lives gained to the base calculus
                    tempScore += livesGain * 15;

                    //Divides the base value + lives gained by the total amount of deaths and of saves
                    m_Score = (livesGain * 15) + (tempScore / (1 + deaths)) + (tempScore / (1 + saved));

                    Debug.Log(m_Score);
                    
                    break;
                case GameMode.Hardcore:
                    //Adds the value of the lives gained to the base calculus
                    tempScore += livesGain * 15;

                    //Divides the base value + lives gained by the total amount of deaths and of saves
                    m_Score = (livesGain * 15) + (tempScore / (1 + deaths)) + (tempScore / (1 + saved));

                    Debug.Log(m_Score);


                    break;
                // TimeForLife adds ten points per second left on the timer: a 120 s timer finished
                // in 90 s adds 300. If PlayerTime exceeds the timer, this term is negative and
                // lowers the score.
                case GameMode.TimeForLife:
                    //Adds the value of the lives gained to the base calculus
                    tempScore += livesGain * 15;

                    //Same as the other modes + total of map time - the time the player took to complete the level
                    m_Score = (livesGain * 15) + (tempScore / (1 + deaths)) + (tempScore / (1 + saved)) + ((LevelTime - PlayerTime) *10);

                    Debug.Log(m_Score);

                    break;
                default:
                    // Modes without a leaderboard stop here, so nothing is uploaded.
                    return;
            }

            //Updates the score on the steam leaderboard
            UpdateScore(m_Score);




        }  

        /// <summary>
        /// Keeps the entry arrays filled for UI_Leaderboard. Once Steam is up, the three boards
        /// are looked up once; after that, any board whose array is null gets its global top
        /// entries downloaded into it, one download at a time per board.
        /// </summary>
        void Update()
        {
            // Nothing can be found or downloaded before Steam has started.
            if (!SteamManager.Initialized)
                return;

            if (!s_initialized)
            {
                s_initialized = true;
                m_findAdventureResult.Set(SteamUserStats.FindLeaderboard(fieldNameList[0]), OnAdventureFound);
                m_findHardCoreResult.Set(SteamUserStats.FindLeaderboard(fieldNameList[1]), OnHardCoreFound);
                m_findTimeForLifeResult.Set(SteamUserStats.FindLeaderboard(fieldNameList[2]), OnTimeForLifeFound);
            }

            // A null array means the leaderboard screen waits for fresh rows.
            if (AdventureLeaderboardEntries == null && s_adventureLeaderboard.m_SteamLeaderboard != 0 && !m_downloadAdventureResult.IsActive())
                m_downloadAdventureResult.Set(SteamUserStats.DownloadLeaderboardEntries(s_adventureLeaderboard, s_leaderboardDataRequest, 1, s_leaderboardRows), OnLeaderboardDownloaded);

            if (HardCoreLeaderboardEntries == null && s_hardcoreLeaderboard.m_SteamLeaderboard != 0 && !m_downloadHardCoreResult.IsActive())
                m_downloadHardCoreResult.Set(SteamUserStats.DownloadLeaderboardEntries(s_hardcoreLeaderboard, s_leaderboardDataRequest, 1, s_leaderboardRows), OnLeaderboardDownloaded);

            if (TimeForLifeLeaderboardEntries == null && s_timeForLifeLeaderboard.m_SteamLeaderboard != 0 && !m_downloadTimeForLifeResult.IsActive())
                m_downloadTimeForLifeResult.Set(SteamUserStats.DownloadLeaderboardEntries(s_timeForLifeLeaderboard, s_leaderboardDataRequest, 1, s_leaderboardRows), OnLeaderboardDownloaded);
        }

        void OnAdventureFound(LeaderboardFindResult_t result, bool bIOFailure)
        {
            if (!bIOFailure && result.m_bLeaderboardFound != 0)
                s_adventureLeaderboard = result.m_hSteamLeaderboard;
        }

        void OnHardCoreFound(LeaderboardFindResult_t result, bool bIOFailure)
        {
            if (!bIOFailure && result.m_bLeaderboardFound != 0)
                s_hardcoreLeaderboard = result.m_hSteamLeaderboard;
        }

        void OnTimeForLifeFound(LeaderboardFindResult_t result, bool bIOFailure)
        {
            if (!bIOFailure && result.m_bLeaderboardFound != 0)
                s_timeForLifeLeaderboard = result.m_hSteamLeaderboard;
        }

        /// <summary>
        /// Copies the downloaded entries into the array of the board they came from. An empty
        /// board gets one empty entry (rank 0), which the screen shows as "NO RECORDS YET!".
        /// After a failure the array stays null and Update asks again.
        /// </summary>
        void OnLeaderboardDownloaded(LeaderboardScoresDownloaded_t result, bool bIOFailure)
        {
            if (bIOFailure)
                return;

            m_nLeaderboardEntries = result.m_cEntryCount;
            LeaderboardEntry_t[] entries = new LeaderboardEntry_t[m_nLeaderboardEntries > 0 ? m_nLeaderboardEntries : 1];
            for (int i = 0; i < m_nLeaderboardEntries; i++)
            {
                SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, i, out entries[i], null, 0);
            }

            ulong board = result.m_hSteamLeaderboard.m_SteamLeaderboard;
            if (board == s_adventureLeaderboard.m_SteamLeaderboard)
                AdventureLeaderboardEntries = entries;
            else if (board == s_hardcoreLeaderboard.m_SteamLeaderboard)
                HardCoreLeaderboardEntries = entries;
            else if (board == s_timeForLifeLeaderboard.m_SteamLeaderboard)
                TimeForLifeLeaderboardEntries = entries;
        }
    }
    }

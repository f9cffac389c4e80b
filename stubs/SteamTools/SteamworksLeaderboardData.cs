// Stand-in for SteamTools' leaderboard asset: names a board and uploads the local user's score to
// it through the Steamworks stand-in's calls, so the score lands a few frames later.
using Steamworks;
using UnityEngine;

namespace HeathenEngineering.SteamTools
{
    public class SteamworksLeaderboardData : ScriptableObject
    {
        public string leaderboardName;

        /// <summary>Finds the board by leaderboardName, then uploads the score with the method.</summary>
        public void UploadScore(int score, ELeaderboardUploadScoreMethod method)
        {
            // Each upload waits on its own find, so several in a row all get through.
            CallResult<LeaderboardFindResult_t> find = new CallResult<LeaderboardFindResult_t>();
            find.Set(SteamUserStats.FindLeaderboard(leaderboardName), (result, bIOFailure) =>
            {
                if (bIOFailure || result.m_bLeaderboardFound == 0)
                    Debug.Log($"Leaderboard {leaderboardName} not found; score {score} not uploaded");
                else
                    SteamUserStats.UploadLeaderboardScore(result.m_hSteamLeaderboard, method, score, null, 0);
            });
        }
    }
}

// Stand-in for SteamTools' leaderboard row component: the game only looks it up on a row.
using UnityEngine;

namespace HeathenEngineering.SteamTools
{
    public class BasicLeaderboardEntry : MonoBehaviour
    {
    }
}

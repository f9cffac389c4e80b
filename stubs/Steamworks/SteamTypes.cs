// Stand-in for Steamworks.NET: the handles, results and enums of an in-process Steam; nothing
// leaves the machine.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;   // from 1; 0 means no entry
        public int m_nScore;
        public int m_cDetails;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
        public int m_nGlobalRankNew;
        public int m_nGlobalRankPrevious;   // 0 when the user had no entry
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone = 0,
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2,
    }

    /// <summary>
    /// Only the global request exists here; Steamworks.NET also defines around-user, friends and
    /// users requests.
    /// </summary>
    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
    }
}

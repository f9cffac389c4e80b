// Stand-in for Steamworks.NET: an in-process Steam; nothing leaves the machine. One local user,
// leaderboards by name with one score per user (score details are not kept), and achievements by
// index, locked until unlocked. A call that takes time returns a SteamAPICall_t and its result
// comes through a CallResult: RunCallbacks answers the calls made before its previous run, so
// with one run a frame no call is answered in the frame it was made.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool s_initialized;
        internal static readonly Dictionary<ulong, ICallResult> s_waiting = new Dictionary<ulong, ICallResult>();
        // A board's handle is its place in s_boardNames + 1 and lasts the whole process, as a
        // real board's does; Reset empties the boards only.
        internal static readonly List<string> s_boardNames = new List<string>();
        internal static readonly Dictionary<ulong, Dictionary<ulong, int>> s_boards = new Dictionary<ulong, Dictionary<ulong, int>>();
        internal static readonly HashSet<int> s_achieved = new HashSet<int>();
        internal static readonly Dictionary<ulong, LeaderboardEntry_t[]> s_downloads = new Dictionary<ulong, LeaderboardEntry_t[]>();
        private static List<KeyValuePair<ulong, Func<object>>> s_asked = new List<KeyValuePair<ulong, Func<object>>>();
        private static List<KeyValuePair<ulong, Func<object>>> s_due = new List<KeyValuePair<ulong, Func<object>>>();
        private static ulong s_lastHandle;   // never reset, so a stale handle matches no new call

        public static bool Init()
        {
            s_initialized = true;
            return true;
        }

        public static void RunCallbacks()
        {
            List<KeyValuePair<ulong, Func<object>>> due = s_due;
            s_due = s_asked;
            s_asked = new List<KeyValuePair<ulong, Func<object>>>();
            foreach (KeyValuePair<ulong, Func<object>> call in due)
            {
                object result = call.Value();
                ICallResult waiter;
                if (s_waiting.TryGetValue(call.Key, out waiter))
                {
                    s_waiting.Remove(call.Key);
                    waiter.Deliver(result);
                }
                // As in Steam, downloaded entries can be read only inside the handler.
                if (result is LeaderboardScoresDownloaded_t)
                    s_downloads.Remove(((LeaderboardScoresDownloaded_t)result).m_hSteamLeaderboardEntries.m_SteamLeaderboardEntries);
            }
        }

        /// <summary>For hosts and tests: empties the boards, locks every achievement, drops the
        /// pending calls (their CallResults stop being active) and clears
        /// SteamManager.Initialized.</summary>
        public static void Reset()
        {
            s_initialized = false;
            s_waiting.Clear();
            s_boards.Clear();
            s_achieved.Clear();
            s_downloads.Clear();
            s_asked.Clear();
            s_due.Clear();
        }

        internal static ulong NewHandle()
        {
            return ++s_lastHandle;
        }

        internal static SteamAPICall_t Ask(Func<object> work)
        {
            SteamAPICall_t call = new SteamAPICall_t { m_SteamAPICall = NewHandle() };
            s_asked.Add(new KeyValuePair<ulong, Func<object>>(call.m_SteamAPICall, work));
            return call;
        }
    }

    public static class SteamUser
    {
        internal const ulong LocalUser = 76561197960265729UL;

        public static CSteamID GetSteamID()
        {
            return new CSteamID(LocalUser);
        }
    }

    public static class SteamFriends
    {
        /// <summary>The local user's name is STEAM_PERSONA_NAME ("Player" when unset); no other
        /// user is known, and their name is "".</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.m_SteamID != SteamUser.LocalUser)
                return "";
            string name = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }
    }

    public static class SteamUserStats
    {
        /// <summary>Any non-empty name is a board (made empty on first use); "" is not found.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            return SteamAPI.Ask(() =>
            {
                if (string.IsNullOrEmpty(pchLeaderboardName))
                    return new LeaderboardFindResult_t();
                if (!SteamAPI.s_boardNames.Contains(pchLeaderboardName))
                    SteamAPI.s_boardNames.Add(pchLeaderboardName);
                ulong id = (ulong)SteamAPI.s_boardNames.IndexOf(pchLeaderboardName) + 1;
                return new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = id }, m_bLeaderboardFound = 1 };
            });
        }

        /// <summary>KeepBest keeps the higher score, ForceUpdate replaces it, None fails.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            return SteamAPI.Ask(() =>
            {
                LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
                Dictionary<ulong, int> board = Board(hSteamLeaderboard);
                if (board == null || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodNone)
                    return result;
                int old;
                bool had = board.TryGetValue(SteamUser.LocalUser, out old);
                result.m_nGlobalRankPrevious = RankOf(board, SteamUser.LocalUser);
                if (!had || nScore > old || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate)
                    board[SteamUser.LocalUser] = nScore;
                result.m_bScoreChanged = (byte)(!had || board[SteamUser.LocalUser] != old ? 1 : 0);
                result.m_nGlobalRankNew = RankOf(board, SteamUser.LocalUser);
                result.m_bSuccess = 1;
                return result;
            });
        }

        /// <summary>Global (the only request the game makes) takes ranks nRangeStart..nRangeEnd,
        /// from 1.</summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            return SteamAPI.Ask(() =>
            {
                LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = hSteamLeaderboard };
                Dictionary<ulong, int> board = Board(hSteamLeaderboard);
                if (board == null)
                    return result;
                List<KeyValuePair<ulong, int>> rows = Ranked(board);
                int first = nRangeStart, last = nRangeEnd;
                List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
                for (int rank = Math.Max(first, 1); rank <= Math.Min(last, rows.Count); rank++)
                    entries.Add(new LeaderboardEntry_t { m_steamIDUser = new CSteamID(rows[rank - 1].Key), m_nGlobalRank = rank, m_nScore = rows[rank - 1].Value });
                result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = SteamAPI.NewHandle() };
                result.m_cEntryCount = entries.Count;
                SteamAPI.s_downloads[result.m_hSteamLeaderboardEntries.m_SteamLeaderboardEntries] = entries.ToArray();
                return result;
            });
        }

        /// <summary>Entry index of a download, readable inside its handler; no details are kept.</summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            LeaderboardEntry_t[] entries;
            bool ok = SteamAPI.s_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out entries) && index >= 0 && index < entries.Length;
            pLeaderboardEntry = ok ? entries[index] : default(LeaderboardEntry_t);
            return ok;
        }

        /// <summary>Achievement index (this stand-in names achievements by index); false for a
        /// negative index.</summary>
        public static bool GetAchievement(int index, out bool pbAchieved)
        {
            pbAchieved = SteamAPI.s_achieved.Contains(index);
            return index >= 0;
        }

        public static bool SetAchievement(int index)
        {
            if (index < 0)
                return false;
            SteamAPI.s_achieved.Add(index);
            return true;
        }

        // Unlocks are kept at once here, so storing has nothing left to send.
        public static bool StoreStats()
        {
            return true;
        }

        private static Dictionary<ulong, int> Board(SteamLeaderboard_t hSteamLeaderboard)
        {
            ulong id = hSteamLeaderboard.m_SteamLeaderboard;
            if (id == 0 || id > (ulong)SteamAPI.s_boardNames.Count)
                return null;
            Dictionary<ulong, int> board;
            if (!SteamAPI.s_boards.TryGetValue(id, out board))
                SteamAPI.s_boards[id] = board = new Dictionary<ulong, int>();
            return board;
        }

        // Users best first (higher score); ranks count from 1 in this order.
        private static List<KeyValuePair<ulong, int>> Ranked(Dictionary<ulong, int> board)
        {
            List<KeyValuePair<ulong, int>> rows = new List<KeyValuePair<ulong, int>>(board);
            rows.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : a.Key.CompareTo(b.Key));
            return rows;
        }

        private static int RankOf(Dictionary<ulong, int> board, ulong user)
        {
            return Ranked(board).FindIndex(r => r.Key == user) + 1;
        }
    }
}

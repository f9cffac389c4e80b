/*
 * Fills one on-screen list per game mode with Steam leaderboard entries each time the object is
 * enabled, as long as Steam is initialized. OnEnable starts one DownloadLeaderboard coroutine for
 * each of three modes, so they run side by side and may finish in any order. Each coroutine clears
 * its mode's entry array on Leaderboard and waits frame by frame until it is filled again. It then
 * hides the loading label and builds one row per entry under a fresh holder object. Every per-mode
 * list here is read at index (int)mode, so its elements must follow the GameMode values.
 */
using HeathenEngineering.SteamTools;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Downloads the best player scores on each game mode.
    /// </summary>
    public class UI_Leaderboard : MonoBehaviour
    {
        /// <summary>
        /// Loading labels; each label's parent is the object shown or hidden, and the label also
        /// carries the no-records message.
        /// </summary>
        [SerializeField] private List<TextMeshProUGUI> m_LoadingObj;
        [SerializeField] private List<GameObject> m_EntriesContainer;
        /// <summary>
        /// Row prefab; each copy is read through GetComponent, so it must carry a
        /// UI_Leaderboard_ListEntry.
        /// </summary>
        [SerializeField] private GameObject m_LeaderboardLineEntriePrefab;
        /// <summary>
        /// Per-mode parents that the holders are attached to.
        /// </summary>
        [SerializeField] private List<Transform> m_EntriesListContent;
        /// <summary>
        /// One holder per mode for the rows last built; slots may be null or hold destroyed
        /// objects.
        /// </summary>
        [SerializeField] private List<GameObject> m_ContentTemp;
        private void OnEnable()
        {
            // When Steam is not initialized nothing is loaded and the loading labels are left as
            // they are.
            if (SteamManager.Initialized)
            {
                StartCoroutine(DownloadLeaderboard(GameMode.Adventure));
                StartCoroutine(DownloadLeaderboard(GameMode.Hardcore));
                StartCoroutine(DownloadLeaderboard(GameMode.TimeForLife));

            }

        }
        IEnumerator DownloadLeaderboard(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.Adventure:
                    // Clearing the array makes the wait below hold until fresh data is written
                    // into it; this coroutine only reads it.
                    Leaderboard.AdventureLeaderboardEntries = null;

                    // A holder that already has rows is destroyed so a re-enable does not stack a
                    // second copy. Unity destroys it at the end of the frame; after that the slot
                    // compares equal to null, and the branch below builds a new holder.
                    if (m_ContentTemp != null && m_ContentTemp.Count > (int)mode && m_ContentTemp[(int)mode] != null && m_ContentTemp[(int)mode].transform.childCount > 0)
                        Destroy(m_ContentTemp[(int)mode].gameObject);

                    // Polls once per frame with no time limit; disabling the object stops it.
                    while (Leaderboard.AdventureLeaderboardEntries == null)
                    {
                        yield return null;
                    }

                    // The label's parent is hidden and the container shown as soon as data
                    // arrives, before any rows are built.
                    m_LoadingObj[(int)mode].transform.parent.gameObject.SetActive(false);
                    m_EntriesContainer[(int)mode].SetActive(true);
                    // An empty array leaves the container shown with no rows and the loading label
                    // hidden.
                    if (Leaderboard.AdventureLeaderboardEntries.Length > 0)
                    {
                        // Adds a holder when the list does not reach this index yet.
                        if (m_ContentTemp.Count < (int)mode + 1)
                        {
                            m_ContentTemp.Add(new GameObject("ContentTemp"));
                            // Setting parent keeps the world position, so local position, rotation
                            // and scale are reset to put the holder at the content's origin at
                            // unit scale.
                            m_ContentTemp[(int)mode].transform.parent = m_EntriesListContent[(int)mode];
                            m_ContentTemp[(int)mode].transform.localPosition = Vector3.zero;
                            m_ContentTemp[(int)mode].transform.localRotation = Quaternion.identity;
                            m_ContentTemp[(int)mode].transform.localScale = Vector3.one;
                        }
                        else if(m_ContentTemp[(int)mode] == null)
                        {
                            // Fills a slot left null by padding or by the destroy above.
                            m_ContentTemp[(int)mode] = new GameObject("ContentTemp");
                            m_ContentTemp[(int)mode].transform.parent = m_EntriesListContent[(int)mode];
                            m_ContentTemp[(int)mode].transform.localPosition = Vector3.zero;
                            m_ContentTemp[(int)mode].transform.localRotation = Quaternion.identity;
                            m_ContentTemp[(int)mode].transform.localScale = Vector3.one;
                        }
                        foreach (LeaderboardEntry_t entry in Leaderboard.AdventureLeaderboardEntries)
                        {
                            // An entry with rank 0 or less shows the no-records message instead of
                            // a row; other entries still get rows.
                            if (entry.m_nGlobalRank > 0)
                            {
                                GameObject item = Instantiate(m_LeaderboardLineEntriePrefab, m_ContentTemp[(int)mode].transform);
                                UI_Leaderboard_ListEntry leaderboardItem = item.GetComponent<UI_Leaderboard_ListEntry>();
                                // For rank 3 this reads "3. " followed by the user's Steam persona
                                // name, and the score text shows the raw score, such as 1200.
                                leaderboardItem.PlayerIDText.text = entry.m_nGlobalRank + ". " + SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                                leaderboardItem.ScoreTxt.text = entry.m_nScore.ToString();
                            }
                            else
                            {
                                // The message reuses the loading label, shown again at font size
                                // 24.
                                m_LoadingObj[(int)mode].fontSize = 24;
                                m_LoadingObj[(int)mode].text = "NO RECORDS YET!";
                                m_LoadingObj[(int)mode].transform.parent.gameObject.SetActive(true);
                            }
                        }
                    }
                    break;
                case GameMode.Hardcore:

                    // Same steps as the Adventure case, on the Hardcore entry array and list
                    // slots.
                    Leaderboard.HardCoreLeaderboardEntries = null;

                    if (m_ContentTemp != null && m_ContentTemp.Count > (int)mode && m_ContentTemp[(int)mode] != null && m_ContentTemp[(int)mode].transform.childCount > 0)
                        Destroy(m_ContentTemp[(int)mode].gameObject);

                    while (Leaderboard.HardCoreLeaderboardEntries == null)
                    {
                        yield return null;
                    }

                    m_LoadingObj[(int)mode].transform.parent.gameObject.SetActive(false);
                    m_EntriesContainer[(int)mode].SetActive(true);
                    if (Leaderboard.HardCoreLeaderboardEntries.Length > 0)
                    {
                        if (m_ContentTemp.Count < (int)mode + 1)
                        {
                            // Empty slots for the modes still loading keep each holder at its index.
                            m_ContentTemp.AddRange(new GameObject[(int)mode - m_ContentTemp.Count]);
                            // For a mode index of 2 and an empty list, two null slots are added
                            // first, so this holder lands at index 2. A mode finishing later fills
                            // its own null slot through the branch below.
                            m_ContentTemp.Add(new GameObject("ContentTemp"));
                            m_ContentTemp[(int)mode].transform.parent = m_EntriesListContent[(int)mode];
                            m_ContentTemp[(int)mode].transform.localPosition = Vector3.zero;
                            m_ContentTemp[(int)mode].transform.localRotation = Quaternion.identity;
                            m_ContentTemp[(int)mode].transform.localScale = Vector3.one;
                        }
                        else if (m_ContentTemp[(int)mode] == null)
                        {
                            m_ContentTemp[(int)mode] = new GameObject("ContentTemp");
                            m_ContentTemp[(int)mode].transform.parent = m_EntriesListContent[(int)mode];
                            m_ContentTemp[(int)mode].transform.localPosition = Vector3.zero;
                            m_ContentTemp[(int)mode].transform.localRotation = Quaternion.identity;
                            m_ContentTemp[(int)mode].transform.localScale = Vector3.one;
                        }
                        foreach (LeaderboardEntry_t entry in Leaderboard.HardCoreLeaderboardEntries)
                        {
                            if (entry.m_nGlobalRank > 0)
                            {
                                GameObject item = Instantiate(m_LeaderboardLineEntriePrefab, m_ContentTemp[(int)mode].transform);
                                UI_Leaderboard_ListEntry leaderboardItem = item.GetComponent<UI_Leaderboard_ListEntry>();
                                leaderboardItem.PlayerIDText.text = entry.m_nGlobalRank + ". " + SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                                leaderboardItem.ScoreTxt.text = entry.m_nScore.ToString();
                            }
                            else
                            {
                                m_LoadingObj[(int)mode].fontSize = 24;
                                m_LoadingObj[(int)mode].text = "NO RECORDS YET!";
                                m_LoadingObj[(int)mode].transform.parent.gameObject.SetActive(true);
                            }
                        }
                    }
                    break;
                case GameMode.TimeForLife:

                    // Same steps again for the TimeForLife entry array.
                    Leaderboard.TimeForLifeLeaderboardEntries = null;

                    if (m_ContentTemp != null && m_ContentTemp.Count > (int)mode && m_ContentTemp[(int)mode] != null && m_ContentTemp[(int)mode].transform.childCount > 0)
                        Destroy(m_ContentTemp[(int)mode].gameObject);

                    while (Leaderboard.TimeForLifeLeaderboardEntries == null)
                    {
                        yield return null;
                    }

                    m_LoadingObj[(int)mode].transform.parent.gameObject.SetActive(false);
                    m_EntriesContainer[(int)mode].SetActive(true);
                    if (Leaderboard.TimeForLifeLeaderboardEntries.Length > 0)
                    {
                        if (m_ContentTemp.Count < (int)mode + 1)
                        {
                            // Empty slots for the modes still loading keep each holder at its index.
                            m_ContentTemp.AddRange(new GameObject[(int)mode - m_ContentTemp.Count]);
                            m_ContentTemp.Add(new GameObject("ContentTemp"));
                            m_ContentTemp[(int)mode].transform.parent = m_EntriesListContent[(int)mode];
                            m_ContentTemp[(int)mode].transform.localPosition = Vector3.zero;
                            m_ContentTemp[(int)mode].transform.localRotation = Quaternion.identity;
                            m_ContentTemp[(int)mode].transform.localScale = Vector3.one;
                        }
                        else if (m_ContentTemp[(int)mode] == null)
                        {
                            m_ContentTemp[(int)mode] = new GameObject("ContentTemp");
                            m_ContentTemp[(int)mode].transform.parent = m_EntriesListContent[(int)mode];
                            m_ContentTemp[(int)mode].transform.localPosition = Vector3.zero;
                            m_ContentTemp[(int)mode].transform.localRotation = Quaternion.identity;
                            m_ContentTemp[(int)mode].transform.localScale = Vector3.one;
                        }
                        foreach (LeaderboardEntry_t entry in Leaderboard.TimeForLifeLeaderboardEntries)
                        {
                            if (entry.m_nGlobalRank > 0)
                            {
                                GameObject item = Instantiate(m_LeaderboardLineEntriePrefab, m_ContentTemp[(int)mode].transform);
                                UI_Leaderboard_ListEntry leaderboardItem = item.GetComponent<UI_Leaderboard_ListEntry>();
                                leaderboardItem.PlayerIDText.text = entry.m_nGlobalRank + ". " + SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                                leaderboardItem.ScoreTxt.text = entry.m_nScore.ToString();
                            }
                            else
                            {
                                m_LoadingObj[(int)mode].fontSize = 24;
                                m_LoadingObj[(int)mode].text = "NO RECORDS YET!";
                                m_LoadingObj[(int)mode].transform.parent.gameObject.SetActive(true);
                            }
                        }
                    }
                    break;
                // Any other mode ends the coroutine without changing the display.
                default:
                    
                    break;
            }
        }
    }
}

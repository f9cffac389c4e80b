/*
 * Holds the two text fields one leaderboard row fills in.
 */
using TMPro;
using UnityEngine;

namespace RalbeTec.SMC
{
    public class UI_Leaderboard_ListEntry : MonoBehaviour
    {
        public TextMeshProUGUI ScoreTxt;
        public TextMeshProUGUI PlayerIDText;
    }
}

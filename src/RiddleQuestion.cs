/*
 * Runs a typed riddle: it fills the input placeholder, reveals the map tips collected so far,
 * starts the timer, and judges the text the player submits. Puzzle texts come from the entry for
 * the current level, read at GetCurLevel() - 1, so levels count from 1. When the matrix is true, a
 * right answer clears the stage, or ends the game on the last level; otherwise it shows the
 * fake-matrix screen and kills the player. A wrong non-empty answer stops the timer and kills the
 * player.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using System;
namespace RalbeTec.SMC
{
    public class RiddleQuestion : MonoBehaviour
    {
        [SerializeField]
        private CubicMatrix m_CubicMatrix;
        [SerializeField]
        private GameObject m_RiddleAnswerContainer;
        [SerializeField]
        private GameObject m_RiddleTipContainer;
        [SerializeField]
        private GameObject m_Timer;
        [SerializeField]
        private GameObject m_FakeMatrixCubicUI;
        [SerializeField]
        private TextMeshProUGUI m_FakeTitleText;
        [SerializeField]
        private TextMeshProUGUI m_FakeSubtitleText;
        [SerializeField]
        private TextMeshProUGUI m_PlaceHolderText;
        [Header("Map Tips")]
        [SerializeField]
        private List<TextMeshProUGUI> m_Map4Pieces = new List<TextMeshProUGUI>(4);
        [SerializeField]
        private List<TextMeshProUGUI> m_Map6Pieces = new List<TextMeshProUGUI>(6);
        
        private void Start()
        {
            Singleton<InputManager>.Instance.SelectCustomButton(m_RiddleAnswerContainer);
            m_PlaceHolderText.text = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1].GetTextOutput(2);
            m_RiddleTipContainer.SetActive(true);
            if (Singleton<GameManager>.Instance.GameData.MapPieces != null && Singleton<GameManager>.Instance.GameData.MapPieces.Count > 0)
            {
                // More than four map pieces in the stage selects the six-slot layout. Each
                // layout's root is the grandparent of its first label, and the other layout's root
                // is hidden.
                if (Singleton<GameManager>.Instance.GameData.Stage_MapPieces > 4)
                {
                    m_Map4Pieces[0].transform.parent.parent.gameObject.SetActive(false);
                    m_Map6Pieces[0].transform.parent.parent.gameObject.SetActive(true);
                    foreach (int mapPiece in Singleton<GameManager>.Instance.GameData.MapPieces)
                    {
                        // Piece numbers are 1-based, so piece 3 reveals slot index 2; zero or
                        // negative numbers are skipped, and numbers must not exceed the layout's
                        // slot count.
                        if (mapPiece > 0)
                        {
                            m_Map6Pieces[mapPiece - 1].transform.parent.gameObject.SetActive(true);
                            // Every revealed slot shows the same text, output 1 of the level's
                            // puzzle, which is also the string CheckAnswer looks for.
                            m_Map6Pieces[mapPiece - 1].text = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1].GetTextOutput(1);

                        }
                    }
                }
                else
                {
                    m_Map6Pieces[0].transform.parent.parent.gameObject.SetActive(false);
                    m_Map4Pieces[0].transform.parent.parent.gameObject.SetActive(true);
                    foreach (int mapPiece in Singleton<GameManager>.Instance.GameData.MapPieces)
                    {
                        if (mapPiece > 0)
                        {
                            m_Map4Pieces[mapPiece - 1].transform.parent.gameObject.SetActive(true);
                            m_Map4Pieces[mapPiece - 1].text = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1].GetTextOutput(1);

                        }
                    }
                }
            }

            Invoke("InitializeTimer", 1f);
        }
        private void InitializeTimer()
        {
            m_Timer.SetActive(true);
        }
        public void CheckAnswer(TMP_InputField inputField)
        {
            string riddleAnswerString = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1].GetTextOutput(1);
            // An empty field is ignored: no verdict is given and the timer keeps running.
            if (inputField.text != "")
            {
                // The match is a case-insensitive substring search: with the answer "key", the
                // input "The KEY" is correct.
                bool correctAnswer = inputField.text.IndexOf(riddleAnswerString, StringComparison.OrdinalIgnoreCase) >= 0;

                if (correctAnswer)
                {
                    if (Singleton<GameManager>.Instance.IsTrueCubicMatrix)
                    {
                        m_Timer.SetActive(false);
                        
                        if (Singleton<GameManager>.Instance.GameData.GetCurLevel() == Singleton<GameManager>.Instance.GameData.LastLevel)
                        {
                            StartCoroutine("EndGame");
                        }
                       else
                        {
                            Singleton<UIManager>.Instance.ShowStageClearUI();
                        }
                    }
                    else
                    {
                        StartCoroutine("FakeCubicMatrix");
                    }



                }
                else
                {
                    m_Timer.SetActive(false);
                    Singleton<Player>.Instance.Die(DeathType.Explode, "RiddleWrongAnswer", 1f);
                }
            }
        }
        /// <summary>
        /// Calls the matrix's EndGame at once; nothing runs after the three-second wait.
        /// </summary>
        private IEnumerator EndGame()
        {
            m_CubicMatrix.EndGame();


            yield return new WaitForSeconds(3);
        }

        private IEnumerator FakeCubicMatrix()
        {
            m_FakeTitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(0);
            m_FakeSubtitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(1);
            m_FakeMatrixCubicUI.SetActive(true);
            // The fake screen stays up three seconds before the player dies.
            yield return new WaitForSeconds(3);
            Singleton<Player>.Instance.Die(DeathType.Explode, "FakeRiddleAnswer", 1f);
        }
    }
}

/*
 * Runs an ordered symbol question: three symbols from the current level's puzzle go on buttons in
 * a reordered layout, and the player must press the buttons in the order of the symbols. Start
 * reorders correctOrder with Shuffle and schedules the question. The symbols and timer follow a
 * second later, and the first button is selected one second after that. Picks accumulate in
 * curOrder and are judged once three distinct ones are in. When the matrix is true, success clears
 * the stage or ends the game on the last level; otherwise the fake screen shows before death.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RalbeTec.SMC
{
    public class SymbolsQuestion : MonoBehaviour
    {
        [SerializeField]
        private CubicMatrix m_CubicMatrix;
        [SerializeField]
        private List<Image> m_SymbolsAnswerButtons;
        [SerializeField]
        private GameObject m_Timer;

        [SerializeField]
        private GameObject m_FakeMatrixCubicUI;
        [SerializeField]
        private TextMeshProUGUI m_FakeTitleText;
        [SerializeField]
        private TextMeshProUGUI m_FakeSubtitleText;

        [SerializeField]
        private List<int> correctOrder = new List<int> { 3, 1, 2 };
        /// <summary>
        /// Buttons picked so far; it is never cleared here, so once three picks are judged, later
        /// calls do nothing.
        /// </summary>
        private List<int> curOrder = new List<int>();
        private int OrderLength = 3;

        private void Start()
        {
            Invoke("ShowSymbolsQuestion", 0.5f);
            correctOrder.Shuffle();
        }




        #region ShowAndHide
        public void ShowSymbolsQuestion()
        {
            m_CubicMatrix.CubicMatrixText.text = "";
            m_CubicMatrix.Invoke("DisableButtons", 0.3f);
            m_CubicMatrix.CubicMatrixBaloon.SetActive(true);
            StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.AnimCustomText(Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1].GetTextOutput(0),
                                                                                                                     m_CubicMatrix.CubicMatrixText, 
                                                                                                                     m_SymbolsAnswerButtons[0].transform.parent.parent.gameObject));

            ShowSymbolsAnswers();
        }
        public void HideSymbolsQuestion()
        {
            this.gameObject.SetActive(false);
        }
        public void ShowSymbolsAnswers()
        {
            Invoke("InitializeTimer",1f);
        }
        private void InitializeTimer()
        {
            m_SymbolsAnswerButtons[correctOrder[0] - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SymbolsList[0];
            m_SymbolsAnswerButtons[correctOrder[1] - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SymbolsList[1];
            m_SymbolsAnswerButtons[correctOrder[2] - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SymbolsList[2];

            Invoke("SelectFirstButton",1);
            m_Timer.SetActive(true);
        }
        void SelectFirstButton()
        {
            Singleton<InputManager>.Instance.SelectCustomButton(m_SymbolsAnswerButtons[0].transform.parent.gameObject);
        }
        #endregion


        #region Logic
        private bool CheckOrder()
        {
            
            // Compares position by position. Example: with correctOrder {2, 3, 1}, the picks 2, 3,
            // 1 pass, while 3, 2, 1 fail at the first entry.
            for (int i = 0; i < OrderLength; i++)
            {
                if (curOrder[i] != correctOrder[i])
                {
                    return false;
                }
            }
            return true;
        }

        public void SelectSymbol(int symbolID)
        {
            // A repeat of a button already picked, and any pick after the third, is ignored.
            if (curOrder.Count < OrderLength && !curOrder.Contains(symbolID))
            {
                curOrder.Add(symbolID);

                if (curOrder.Count == OrderLength)
                {
                    if (CheckOrder())
                    {
                        NextLevel();
                    }
                    else
                    {
                        GameOver();
                    }
                }
            }
        }

        private void OnEnable()
        {
            // Subscribing only while enabled lets a transition hide the question and drops the
            // handler once it is hidden.
            Singleton<GameManager>.Instance.OnTransitioning += HideSymbolsQuestion;
        }

        private void OnDisable()
        {
            Singleton<GameManager>.Instance.OnTransitioning -= HideSymbolsQuestion;
        }

        private void NextLevel()
        {
            // Even a correct order ends in death when the matrix is not the true one.
            if (Singleton<GameManager>.Instance.IsTrueCubicMatrix)
            {   
                m_Timer.SetActive(false);
                if (Singleton<GameManager>.Instance.GameData.GetCurLevel() == Singleton<GameManager>.Instance.GameData.LastLevel)
                {
                    m_CubicMatrix.EndGame();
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
        private void GameOver()
        {
            m_Timer.SetActive(false);
            Singleton<Player>.Instance.Die(DeathType.Explode, "RiddleSymbols", 1f);
        }
        #endregion
        private IEnumerator FakeCubicMatrix()
        {
            m_FakeTitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(0);
            m_FakeSubtitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(1);
            m_FakeMatrixCubicUI.SetActive(true);
            yield return new WaitForSeconds(3);
            Singleton<Player>.Instance.Die(DeathType.Explode, "FakeRiddleSymbols", 1f);
        }
    }
}

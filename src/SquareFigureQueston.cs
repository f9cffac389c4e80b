/*
 * Runs a one-pick symbol question: three symbols from the current level's puzzle are placed on
 * reordered buttons, and the player must pick the right one. Start reorders correctOrder with
 * Shuffle and reveals collected tip images. Half a second later the question text shows; one
 * second after that the symbols are placed and the timer starts, and after 1.5 more seconds the
 * first button is selected. When the matrix is true, a right pick clears the stage; otherwise the
 * fake-matrix screen shows before death. A wrong pick kills the player at once.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RalbeTec.SMC
{
    public class SquareFigureQueston : MonoBehaviour
    {
        [SerializeField]
        private List<Image> m_SquareFigureTips;
        [SerializeField]
        private List<int> correctOrder = new List<int> { 3, 1, 2 };

        [SerializeField]
        private CubicMatrix m_CubicMatrix;
        [SerializeField]
        private List<Image> m_SymbolsAnswerButtons;
        [SerializeField]
        private GameObject m_Timer;
        [SerializeField]
        private GameObject m_RiddleTipContainer;
        [SerializeField]
        private List<Image> m_Riddletip_pieces;
        [SerializeField]
        private GameObject m_FakeMatrixCubicUI;
        [SerializeField]
        private TextMeshProUGUI m_FakeTitleText;
        [SerializeField]
        private TextMeshProUGUI m_FakeSubtitleText;

        private void Start()
        {
            Invoke("ShowSquareFigureQuestion", 0.5f);
            // Runs before the delayed ShowSquareFigureQuestion, so the order is settled before
            // InitializeTimer places any symbol.
            correctOrder.Shuffle();

            if (Singleton<GameManager>.Instance.GameData.MapPieces != null && Singleton<GameManager>.Instance.GameData.MapPieces.Count > 0)
            {
                foreach (int mapPiece in Singleton<GameManager>.Instance.GameData.MapPieces)
                {
                    // Map piece n (1-based) reveals tip image n-1 and gives it the level's
                    // SquareFigureTipList entry n-1.
                    if (mapPiece > 0)
                    {
                        m_Riddletip_pieces[mapPiece - 1].gameObject.SetActive(true);
                        m_Riddletip_pieces[mapPiece - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SquareFigureTipList[mapPiece - 1];
                    }
                }
            }
        }
        public void ShowSquareFigureQuestion()
        {
            m_CubicMatrix.CubicMatrixText.text = "";
            m_CubicMatrix.Invoke("DisableButtons", 0.3f);
            m_CubicMatrix.CubicMatrixBaloon.SetActive(true);
            StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.AnimCustomText(Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1].GetTextOutput(0),
                                                                                                                     m_CubicMatrix.CubicMatrixText, 
                                                                                                                     m_SymbolsAnswerButtons[0].transform.parent.parent.gameObject));

            ShowSymbolsAnswers();
        }
        public void ShowSymbolsAnswers()
        {
            Invoke("InitializeTimer", 1f);
        }
        private void InitializeTimer()
        {
            // Example: if correctOrder is {2, 3, 1}, symbol 0 goes on button index 1, symbol 1 on
            // index 2 and symbol 2 on index 0.
            m_SymbolsAnswerButtons[correctOrder[0] - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SymbolsList[0];
            m_SymbolsAnswerButtons[correctOrder[1] - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SymbolsList[1];
            m_SymbolsAnswerButtons[correctOrder[2] - 1].sprite = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel()-1].SymbolsList[2];
           
            Invoke("SelectFirstButton", 1.5f);
            m_Timer.SetActive(true);
            m_RiddleTipContainer.SetActive(true);


        }
        void SelectFirstButton()
        {
            Singleton<InputManager>.Instance.SelectCustomButton(m_SymbolsAnswerButtons[0].transform.parent.gameObject);
        }
        public void SelectSymbol(int symbolID)
        {
            // Only the first entry is checked: the pick is right when symbolID equals the button
            // number holding symbol 0.
            if (correctOrder[0] == symbolID)
            {
                NextLevel();
            }
            else
            {
                GameOver();
            }


        }
        private void NextLevel()
        {
            if (Singleton<GameManager>.Instance.IsTrueCubicMatrix)
            {
                m_Timer.SetActive(false);
                Singleton<UIManager>.Instance.ShowStageClearUI();
            }
            else
            {
                // Even a right pick ends in death when the matrix is not the true one, three
                // seconds after the fake screen appears.
                StartCoroutine("FakeCubicMatrix");
            }
        }
        private void GameOver()
        {
            Singleton<Player>.Instance.Die(DeathType.Explode, "RiddleSquareFigure", 1f);
        }
        private IEnumerator FakeCubicMatrix()
        {
            m_FakeTitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(0);
            m_FakeSubtitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(1);
            m_FakeMatrixCubicUI.SetActive(true);
            yield return new WaitForSeconds(3);
            Singleton<Player>.Instance.Die(DeathType.Explode, "FakeRiddleSquareFigure", 1f);
        }
    }
}

/*
 * Runs the cubic matrix room. Start shows the end-game container on the last level, fills the
 * return and open-matrix labels, and calls InGamePlay. A Player entry plays the intro timeline
 * between the question and idle poses. ShowFirstQuestion types the first standard question.
 * ShowSecondQuestion picks the level's puzzle and types its prompt with the matching answer
 * container. EndGame runs a timed sequence of typed lines and timelines, then loads the next
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Playables;

namespace RalbeTec.SMC
{
    public class CubicMatrix : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI[] m_ReturnText = new TextMeshProUGUI[2];
        [SerializeField]
        private TextMeshProUGUI[] m_OpenCubicMatrixText = new TextMeshProUGUI[2];

        [SerializeField]
        private GameObject m_StandartAnswerContainer;
        [SerializeField]
        private GameObject m_EndGameContainer;
        [SerializeField]
        private GameObject m_MathAnswerContainer;
        [SerializeField]
        private GameObject m_SymbolsAnswerContainer;
        [SerializeField]
        private GameObject m_RiddleAnswerContainer;
        [SerializeField]
        private GameObject m_SquareFigureAnswerContainer;

        [SerializeField]
        private PlayableDirector m_TimelineIntro;

        [SerializeField]
        private PlayableDirector m_TimelineGrowingArms;

        [SerializeField]
        private PlayableDirector m_TimelinePullLever;

        /// <summary>
        /// ShowSecondQuestion sets this to true and nothing in this class clears it, so later calls
        /// on the same instance do nothing.
        /// </summary>
        private bool isShowingQuestions;
        /// <summary>
        /// This is the index into whichever text set is typed next: 1 for the second standard
        /// question, 0 to 3 for the end-game lines.
        /// </summary>
        private int textIndex;

        public GameObject CubicMatrixBaloon;
        public TextMeshProUGUI CubicMatrixText;

        private void Start()
        {
            // The end-game container is switched on only when the current level exactly equals
            // GameData.LastLevel.
            if (Singleton<GameManager>.Instance.GameData.GetCurLevel() == Singleton<GameManager>.Instance.GameData.LastLevel)
            {
                m_EndGameContainer.SetActive(true);
            }
            m_ReturnText[0].text = Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartAnswers.GetTextOutput(0);
            m_OpenCubicMatrixText[0].text = Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartAnswers.GetTextOutput(1);

            m_ReturnText[1].text = Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartAnswers.GetTextOutput(0);
            m_OpenCubicMatrixText[1].text = Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartAnswers.GetTextOutput(1);
            Singleton<GameManager>.Instance.InGamePlay();
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            if(coll.tag == "Player")
            {
                StartCoroutine("CubicMatrixIntro");
            }
        }

        private void DisableButtons()
        {
            m_StandartAnswerContainer.SetActive(false);
        }

        IEnumerator CubicMatrixIntro()
        {
            Singleton<Player>.Instance.InCubicMatrixQuestion();
            yield return new WaitForSeconds(0.3f);
            m_TimelineIntro.Play();
            yield return new WaitForSeconds(2f);
            Singleton<Player>.Instance.InCubicMatrixIdle();
        }

        public void ShowFirstQuestion()
        {
            CubicMatrixBaloon.SetActive(true);

            if (Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.GetTextArrayLength() > 0)
            {
                // GetChild(1) requires the standard answer container to have at least two
                // children.
                StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.AnimTextTyping(textIndex, CubicMatrixText, m_StandartAnswerContainer, m_StandartAnswerContainer.transform.GetChild(1).gameObject));
            }
        }

        public void EndGame()
        {
            StartCoroutine("EndGameAnimation");
        }

        IEnumerator EndGameAnimation()
        {
            // Hides the standard, symbols, riddle and square-figure containers; the math and
            // end-game containers keep their state.
            m_StandartAnswerContainer.SetActive(false);
            m_SymbolsAnswerContainer.SetActive(false);
            m_RiddleAnswerContainer.SetActive(false);
            m_SquareFigureAnswerContainer.SetActive(false);

            textIndex = 0;
            CubicMatrixBaloon.SetActive(true);

            // Each line is typed in its own coroutine that is not awaited. The fixed 5 second
            // waits set the pacing, so a line may still be typing when the next one starts.
            if (Singleton<GameManager>.Instance.GameData.Text_UIEndGame.GetTextArrayLength() > 0)
            {
                StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_UIEndGame.AnimTextTyping(textIndex, CubicMatrixText, null, null));
            }


            yield return new WaitForSeconds(5f);
            textIndex = 1;

            if (Singleton<GameManager>.Instance.GameData.Text_UIEndGame.GetTextArrayLength() > 0)
            {
                StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_UIEndGame.AnimTextTyping(textIndex, CubicMatrixText, null, null));
            }

            yield return new WaitForSeconds(5f);
            textIndex = 2;
            if (Singleton<GameManager>.Instance.GameData.Text_UIEndGame.GetTextArrayLength() > 0)
            {
                StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_UIEndGame.AnimTextTyping(textIndex, CubicMatrixText, null, null));
            }
            yield return new WaitForSeconds(5f);

            // The player goes through the question pose and back to idle over 4 seconds, then the
            // balloon is hidden and cleared.
            Singleton<Player>.Instance.InCubicMatrixQuestion();
            yield return new WaitForSeconds(2f);
            Singleton<Player>.Instance.InCubicMatrixIdle();
            yield return new WaitForSeconds(2f);

            CubicMatrixBaloon.SetActive(false);
            CubicMatrixText.text = "";


            // The 15 second wait is fixed and is not read from the director's duration.
            m_TimelineGrowingArms.Play();
            yield return new WaitForSeconds(15f);


            textIndex = 3;
            CubicMatrixBaloon.SetActive(true);
            if (Singleton<GameManager>.Instance.GameData.Text_UIEndGame.GetTextArrayLength() > 0)
            {
                StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_UIEndGame.AnimTextTyping(textIndex, CubicMatrixText, null, null));
            }
            yield return new WaitForSeconds(4f);

            m_TimelinePullLever.Play();


            // The waits total 5+5+5+2+2+15+4+16 = 54 seconds between EndGame and LoadNextLevel.
            yield return new WaitForSeconds(16);
            Singleton<SceneLoadManager>.Instance.LoadNextLevel();
        }

        public void ShowSecondQuestion()
        {
            if (!isShowingQuestions)
            {
                isShowingQuestions = true;
                Invoke("DisableButtons", 0.3f);
                textIndex = 1;
                CubicMatrixBaloon.SetActive(true);

                // Puzzles is indexed by level minus one, so level 1 uses slot 0; the current level
                // must be at least 1 and within the array.
                PuzzleData curPuzzle = Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1];
                // An empty slot or a Question puzzle is replaced by GetPuzzleQuestion and stored
                // back into the slot. A stored Question puzzle passes this test again, so every
                // call fetches through GetPuzzleQuestion.
                if (curPuzzle == null || curPuzzle.Type.Equals(PuzzleType.Question))
                {
                    curPuzzle = Singleton<GameManager>.Instance.GameData.GetPuzzleQuestion();
                    Singleton<GameManager>.Instance.GameData.Puzzles[Singleton<GameManager>.Instance.GameData.GetCurLevel() - 1] = curPuzzle;
                    if (curPuzzle.GetTextArrayLength() > 0)
                    {
                        // A question puzzle types its own text at index 0, using the riddle
                        // container and that container's first child.
                        StartCoroutine(curPuzzle.AnimTextTyping(0, CubicMatrixText, m_RiddleAnswerContainer, m_RiddleAnswerContainer.transform.GetChild(0).gameObject));
                    }
                }
                else
                {
                    // Figure and Symbols puzzles both type the standard question at textIndex 1
                    // and differ only in the answer container; any other type types nothing.
                    if (Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.GetTextArrayLength() > 0)
                    {
                        if (curPuzzle.Type.Equals(PuzzleType.Figure))
                        {
                            StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.AnimTextTyping(textIndex, CubicMatrixText, m_SquareFigureAnswerContainer, m_SquareFigureAnswerContainer.transform.GetChild(0).gameObject));
                        }
                        else if (curPuzzle.Type.Equals(PuzzleType.Symbols))
                        {
                            StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.AnimTextTyping(textIndex, CubicMatrixText, m_SymbolsAnswerContainer, m_SymbolsAnswerContainer.transform.GetChild(0).gameObject));
                        }
                    }
                }
            }
        }

        public void GoBackToMaze()
        {
            // Only LeavingCubicMatrixRoom is set here; inCubicMatrixRoom and IsTrueCubicMatrix
            // keep their current values.
            Invoke("DisableButtons", 0.3f);
            // Marks the way back so the level puts the player at the respawn point.
            Singleton<GameManager>.Instance.LeavingCubicMatrixRoom = true;
            Singleton<SceneLoadManager>.Instance.GoBackToMaze();
        }
    }
}

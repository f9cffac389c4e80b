/*
 * Shows a timed arithmetic question built from the game timer, offers three answer choices, and
 * acts on the player's pick. ShowMathQuestion freezes the timer into value, which ShowMathAnswers
 * then uses, so it must run first; Start does both and then selects the first answer button. A
 * correct pick loads the next level only when the GameManager reports a true cubic matrix;
 * otherwise the fake-matrix screen shows and the player dies three seconds later. While enabled,
 * the object hides itself on OnTransitioning.
 */
using TMPro;
using UnityEngine;
using System;
namespace RalbeTec.SMC
{
    public class MathQuestion : MonoBehaviour
    {
        [SerializeField]
        private CubicMatrix m_CubicMatrix;
        [SerializeField]
        private GameObject m_MathAnswerButtons;
        [SerializeField]
        private GameObject m_Timer;
        [SerializeField]
        private GameObject m_FakeMatrixCubicUI;
        [SerializeField]
        private TextMeshProUGUI m_FakeTitleText;
        [SerializeField]
        private TextMeshProUGUI m_FakeSubtitleText;
        [SerializeField]
        private TextMeshProUGUI[] m_Answer1Text;
        [SerializeField]
        private TextMeshProUGUI[] m_Answer2Text;
        [SerializeField]
        private TextMeshProUGUI[] m_Answer3Text;
        /// <summary>
        /// Timer snapshot taken in ShowMathQuestion; the question and all three answers are built
        /// from it.
        /// </summary>
        private System.Decimal value;
        private string mathQuestionString = "";
        private void Start()
        {
            ShowMathQuestion();
            Singleton<InputManager>.Instance.SelectCustomButton(m_Answer1Text[0].transform.parent.gameObject);
        }
        public void ShowMathQuestion()
        {
            m_CubicMatrix.Invoke("DisableButtons", 0.3f);
            value = (System.Decimal)Singleton<GameManager>.Instance.Timer;
            // Example: a timer of 10 gives "10.0 / 2 - 2 = ?", with choices 3.0, 1.3 and -0.7.
            mathQuestionString = value.ToString("F1") + " / 2 - 2 = ?";
            m_CubicMatrix.CubicMatrixBaloon.SetActive(true);
            StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CubicMatrixStandartQuestions.AnimCustomText(mathQuestionString, m_CubicMatrix.CubicMatrixText, m_MathAnswerButtons));
            ShowMathAnswers();
        }
        public void HideMathQuestion()
        {
            this.gameObject.SetActive(false);
        }
        public void ShowMathAnswers()
        {
            // Only answer1 matches the shown formula; answer2 and answer3 divide by 3 so they
            // differ from it for any nonzero value. Near zero answer2 would read the same as
            // answer1 at one decimal, so it is then moved one lower.
            System.Decimal answer1 = value / 2 - 2;
            System.Decimal answer2 = value / 3 - 2;
            if (answer2.ToString("F1") == answer1.ToString("F1"))
            {
                answer2 -= 1;
            }
            System.Decimal answer3 = value / 3 - 4;
            // Each answer is written to two labels, index 0 and index 1, so both arrays need at
            // least two entries.
            m_Answer1Text[0].text = answer1.ToString("F1");
            m_Answer2Text[0].text = answer2.ToString("F1");
            m_Answer3Text[0].text = answer3.ToString("F1");

            m_Answer1Text[1].text = answer1.ToString("F1");
            m_Answer2Text[1].text = answer2.ToString("F1");
            m_Answer3Text[1].text = answer3.ToString("F1");

            // The timer starts one second after the answers are filled in.
            Invoke("InitializeTimer",1f);
        }
        
        private void InitializeTimer()
        {
            m_Timer.SetActive(true);
        }

        public void IncorrectAnswer()
        {
            Singleton<Player>.Instance.Die(DeathType.Explode, "MathRiddle", 1f);
        }
        public void CorrectAnswer()
        {
            if (Singleton<GameManager>.Instance.IsTrueCubicMatrix)
            {   
                Singleton<SceneLoadManager>.Instance.LoadNextLevel();
            }
            else
            {
                StartCoroutine("FakeCubicMatrix");
            }
        }
        private void OnEnable()
        {
            // Subscribing only while enabled keeps a disabled question from reacting to
            // transitions.
            Singleton<GameManager>.Instance.OnTransitioning += HideMathQuestion;
        }


        private void OnDisable()
        {
            Singleton<GameManager>.Instance.OnTransitioning -= HideMathQuestion;
        }
        private System.Collections.IEnumerator FakeCubicMatrix()
        {   
            m_FakeTitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(0);
            m_FakeSubtitleText.text = Singleton<GameManager>.Instance.GameData.Text_UIFakeCubicMatrix.GetTextOutput(1);
            m_FakeMatrixCubicUI.SetActive(true);
            // Death follows three seconds after the fake screen appears, even though the answer
            // was right.
            yield return new WaitForSeconds(3);
            Singleton<Player>.Instance.Die(DeathType.Explode, "FakeMathRiddle", 1f);
        }
    }
}

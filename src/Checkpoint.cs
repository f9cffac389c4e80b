/*
 * Runs the checkpoint room. Start fills both copies of the return and save labels from the
 * checkpoint answer text. When a collider tagged Player enters, the player switches to the
 * question pose, the intro timeline plays, and the player returns to idle. ShowFirstQuestion opens
 * the balloon and starts the typing coroutine. GoBackToMaze and SaveCheckpoint each hide the
 * answer container 0.3 seconds later and then leave the scene through SceneLoadManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using TMPro;

namespace RalbeTec.SMC
{
    public class Checkpoint : MonoBehaviour 
    {
        /// <summary>
        /// Start writes into index 0 and index 1, so each array needs at least two assigned
        /// entries.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] m_ReturnText = new TextMeshProUGUI[2];
        [SerializeField]
        private TextMeshProUGUI[] m_SaveProgressText = new TextMeshProUGUI[2];

        [SerializeField]
        private PlayableDirector m_TimelineIntro;

        [SerializeField]
        private GameObject m_StandartAnswerContainer;

        public GameObject checkpointBaloon;
        public TextMeshProUGUI CheckpointText;

        /// <summary>
        /// This field is never assigned in this class, so ShowFirstQuestion always types entry 0.
        /// </summary>
        private int textIndex;

        private void Start()
        {
            m_ReturnText[0].text = Singleton<GameManager>.Instance.GameData.Text_CheckpointStandartAnswers.GetTextOutput(0);
            m_SaveProgressText[0].text = Singleton<GameManager>.Instance.GameData.Text_CheckpointStandartAnswers.GetTextOutput(1);

            m_ReturnText[1].text = Singleton<GameManager>.Instance.GameData.Text_CheckpointStandartAnswers.GetTextOutput(0);
            m_SaveProgressText[1].text = Singleton<GameManager>.Instance.GameData.Text_CheckpointStandartAnswers.GetTextOutput(1);
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            if(coll.tag == "Player")
            {
                // The coroutine is started by name, so each entry by a Player-tagged collider
                // starts another run of the intro.
                StartCoroutine("CheckpointIntro");
            }
        }

        IEnumerator CheckpointIntro()
        {
            Singleton<Player>.Instance.InCubicMatrixQuestion();
            yield return new WaitForSeconds(0.3f);
            m_TimelineIntro.Play();
            // These are fixed waits of 0.3 s and then 2 s; the idle call does not wait on the
            // timeline's own length.
            yield return new WaitForSeconds(2f);
            Singleton<Player>.Instance.InCubicMatrixIdle();
        }

        public void ShowFirstQuestion()
        {
            checkpointBaloon.SetActive(true);

            if (Singleton<GameManager>.Instance.GameData.Text_CheckpointStandartQuestions.GetTextArrayLength() > 0)
            {
                // GetChild(1) requires the answer container to have at least two children.
                StartCoroutine(Singleton<GameManager>.Instance.GameData.Text_CheckpointStandartQuestions.AnimTextTyping(textIndex, CheckpointText, m_StandartAnswerContainer, m_StandartAnswerContainer.transform.GetChild(1).gameObject));
            }
        }

        public void GoBackToMaze()
        {
            Invoke("DisableButtons", 0.3f);
            Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
            Singleton<GameManager>.Instance.LeavingCubicMatrixRoom = true;
            Singleton<GameManager>.Instance.IsTrueCubicMatrix = false;
            Singleton<SceneLoadManager>.Instance.GoBackToMaze();
        }

        public void SaveCheckpoint()
        {
            Invoke("DisableButtons", 0.3f);

            // A save counts only when the current level is past the last checkpoint. For example,
            // last checkpoint 3 and level 5 increments SavesMade; saving again on level 5 tests 5
            // < 5 and skips it.
            if (Singleton<GameManager>.Instance.GameData.GetLastCheckpoint() < Singleton<GameManager>.Instance.GameData.GetCurLevel())
            {
                Singleton<GameManager>.Instance.GameData.SavesMade++;
                Singleton<GameManager>.Instance.GameData.Stage_Saved = 1;

                // The analytics report is sent only while the analytics object is active in the
                // hierarchy.
                if (Singleton<GameManager>.Instance.AnalyticsObjRef.activeInHierarchy)
                {
                    Singleton<AnaliticsManager>.Instance.PlayerSaved((int)Singleton<GameManager>.Instance.CurGameMode, Singleton<GameManager>.Instance.GameData.GetCurLevel());
                }
            }

            // This runs on every save, even when the counter was skipped.
            Singleton<GameManager>.Instance.GameData.SetLastCheckpoint(Singleton<GameManager>.Instance.GameData.GetCurLevel());

            Singleton<SceneLoadManager>.Instance.ReloadLevel();
        }

        private void DisableButtons()
        {
            m_StandartAnswerContainer.SetActive(false);
        }
    }
}

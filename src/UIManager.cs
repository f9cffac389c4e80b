/*
 * Shows and hides the game's screens (story intro, HUD, pause, game over and stage clear) by
 * toggling their GameObjects, and ties them to GameManager state. On enable it subscribes the HUD
 * to the gameplay, pause, transition and death events, and it hides the pause screen on every
 * transition. In Start it puts the game into gameplay and opens the story intro when the game data
 * still asks for it. Closing the intro or the pause screen returns control to gameplay, and button
 * selection is handed to InputManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RalbeTec.SMC
{
    public class UIManager : Singleton<UIManager>
    {
        [SerializeField]
        private GameObject m_StoryIntroUI;
        public UI_HUD m_HUD;
        [SerializeField]
        private UI_PauseMenu m_PauseUI;
        [SerializeField]
        private GameObject m_GameOverUI;
        [SerializeField]
        private GameObject m_StageClearUI;
        public EventSystem CurEventSystem;

        void OnEnable()
        {
            // In Realixing mode, or when no HUD is assigned, the HUD gets no event handlers, so it
            // stays as Start leaves it.
            if (m_HUD && Singleton<GameManager>.Instance.CurGameMode != GameMode.Realixing)
            {
                //Subscribing the gameplay events methods
                Singleton<GameManager>.Instance.OnGamePlay += ShowHUD;
                Singleton<GameManager>.Instance.OnPause += HideHUD;
                Singleton<GameManager>.Instance.OnTransitioning += HideHUD;
                Singleton<GameManager>.Instance.OnPlayerDeath += HideHUD;
            }

            // This is subscribed in every mode, so any transition closes the pause screen and,
            // through HidePauseUI, also calls InGamePlay.
            Singleton<GameManager>.Instance.OnTransitioning += HidePauseUI;
        }

        void Start()
        {
            Singleton<GameManager>.Instance.InGamePlay();

            if (Singleton<GameManager>.Instance.CurGameMode == GameMode.Realixing)
            {
                HideHUD();
            }

            // A run that has not seen the story yet starts with it; the player waits until it
            // is closed.
            if (Singleton<GameManager>.Instance.GameData.ShowStoryIntro)
            {
                ShowStoryIntroUI();
            }
        }

        #region Game Win Region
        public void ShowStageClearUI()
        {
            UIShow(m_StageClearUI);
        }

        public void HideStageClearUI()
        {
            UIHide(m_StageClearUI);
        }
        #endregion

        #region Game Over Region
        public void ShowGameOverUI()
        {
            UIShow(m_GameOverUI);
            Singleton<CameraController>.Instance.StopMusic();

            // Both showing and hiding the game-over screen call ResetGame, so it runs twice over
            // one game over.
            Singleton<GameManager>.Instance.ResetGame();
        }

        public void HideGameOverUI()
        {
            UIHide(m_GameOverUI);
            Singleton<GameManager>.Instance.ResetGame();
        }

        #endregion

        #region Pause Screen Region
        public void ShowPauseUI()
        {
            if (m_PauseUI != null)
            {
                UIShow(m_PauseUI.gameObject);
                // The game switches to the pause state only when a pause screen exists; without
                // one, this call does nothing.
                Singleton<GameManager>.Instance.InGamePause();
            }
        }

        public void HidePauseUI()
        {
            if (m_PauseUI != null)
            {
                UIHide(m_PauseUI.gameObject);
                UIHide(m_PauseUI.ControlsHUD);
            }
            
            // This runs even when no pause screen is assigned, so the call always returns the game
            // to the gameplay state.
            Singleton<GameManager>.Instance.InGamePlay();
        }
        #endregion

        #region Story Intro Region
        public void ShowStoryIntroUI()
        {
            UIShow(m_StoryIntroUI);
        }

        public void HideStoryIntroUI()
        {
            UIHide(m_StoryIntroUI);
            // Clearing the flag keeps the intro from opening in later scenes until it is set
            // again, as GameOverReturnToMainMenu does.
            Singleton<GameManager>.Instance.GameData.ShowStoryIntro = false;
            Singleton<Player>.Instance.EnableInput();
            // The gameplay state resumes one second after input is re-enabled; the call is made on
            // GameManager by name, so renaming InGamePlay breaks it without an error.
            Singleton<GameManager>.Instance.Invoke("InGamePlay", 1f);
        }
        #endregion

        #region HUD Region
        public void ShowHUD()
        {
            // Requests made outside the maze are ignored; MazeController and LevelManager call
            // ShowHUD again once InMaze is set.
            if (Singleton<MazeController>.Instance.InMaze)
            {
                UIShow(m_HUD.gameObject);
            }
        }

        public void HideHUD()
        {
            UIHide(m_HUD.gameObject);
        }
        #endregion

        #region UI FUNCTIONALITIES
        private void UIShow(GameObject UIToDisplay)
        {
            UIToDisplay.SetActive(true);
        }

        private void UIHide(GameObject UIToHide)
        {
            UIToHide.SetActive(false);
        }

        public void SelectButton(GameObject buttonToSelect)
        {
            // The selection happens only if InputManager sees a joystick or the game is in the
            // cubic matrix room.
            Singleton<InputManager>.Instance.SelectCustomButton(buttonToSelect);
        }
        #endregion

        /// <summary>
        /// Converts a float time to a string returning ("00:00") or hours if needed
        /// </summary>
        public string FloatToTime(float toConvert)
        {
            System.TimeSpan t = System.TimeSpan.FromSeconds(toConvert);
            // For example, 3725 s gives "01:02:05", 125 s gives "02:05" and 42.7 s gives "42s",
            // because TimeSpan.Seconds drops the fraction.
            if (toConvert >= 3600f)
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
            }
            else if (toConvert >= 60f)
            {
                return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

            }
            else
            {
                return string.Format("{0:D2}s", t.Seconds);
            }
        }

    }
}

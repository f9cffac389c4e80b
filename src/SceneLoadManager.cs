using System;
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Scene changes with a full-screen fade and loading canvas; the scene holding this manager
    /// stays loaded while levels are loaded additively above it.
    /// </summary>
    public class SceneLoadManager : Singleton<SceneLoadManager>
    {

        [SerializeField]
        private TextMeshProUGUI m_LoadingText;

        [SerializeField]
        private CanvasGroup m_FaderCanvasGroup;

        [SerializeField]
        private CanvasGroup m_LoadingCanvas;

        // Amount of time to fade in and out
        [SerializeField]
        private float m_FadeDuration = 1f;

        // Scene to start and persist the binding to other managers
        [SerializeField]
        string m_StartingSceneName = "MainMenu";

        // Event delegates for sound dippers
        public event Action BeforeSceneUnload;
        public event Action AfterSceneLoad;

        public string LevelDefaultName = "Level ";

        private AsyncOperation async;

        private bool isFading;
        private bool isLoadingNextLevel;


        // On Scene Start
        IEnumerator Start()
        {

            m_LoadingText.text = Singleton<GameManager>.Instance.GameData.Text_Loading.GetTextOutput(0);

            // Starts fully black so the first scene load is hidden until Fade(0) reveals it.
            m_FaderCanvasGroup.alpha = 1f;
            m_LoadingCanvas.alpha = 0f;

            // after the first frame (just for remove error)
            yield return StartCoroutine(LoadSceneAndSetActive(m_StartingSceneName));

            // and when everything is complete while the non-interactive player view fades out...
            StartCoroutine(Fade(0f));       // begin the transition to the normal fade value
        }

        #region CHANGING LEVEL AND SCENE DEPENDENT
        public void ReloadLevel()
        {
            Singleton<GameManager>.Instance.InTransition();
            Singleton<GameManager>.Instance.ResetLevel();
            Singleton<GameManager>.Instance.inCubicMatrixRoom = false;

            // Saving the game Store DATA
            Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();

            if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus))
                FadeAndLoadScene(LevelDefaultName + Singleton<GameManager>.Instance.GameData.curBonusLevel);
            else
                FadeAndLoadScene(LevelDefaultName + Singleton<GameManager>.Instance.GameData.GetCurLevel());
        }

        public void GoBackToMaze()
        {
            Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
            Singleton<GameManager>.Instance.InTransition();
            Singleton<GameManager>.Instance.ResetLevel();
            //Since we came from the cubic matrix, we need to load our last level
            //and then load our last saved mazze coordinates
            FadeAndLoadScene(LevelDefaultName + Singleton<GameManager>.Instance.GameData.GetCurLevel());
        }

        //Method for trying to load from the title screen
        public void LoadFirstLevel()
        {
            Singleton<GameManager>.Instance.InTransition();
            Singleton<GameManager>.Instance.ResetGame();
            Singleton<GameManager>.Instance.ResetLevel();
            Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
            // Starts from the last checkpoint if it is above 1, else level 1.
            FadeAndLoadScene(LevelDefaultName + (Singleton<GameManager>.Instance.GameData.GetLastCheckpoint() > 1 ? Singleton<GameManager>.Instance.GameData.GetLastCheckpoint() : 1));
        }

        public void LoadLevel(int levelNum)
        {
            Singleton<GameManager>.Instance.ResetLevel();
            Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
            FadeAndLoadScene(LevelDefaultName + levelNum);
        }

        public void LoadNextLevel()
        {
            // Blocks repeated level-complete triggers; it is cleared only once the new scene has
            // loaded. A trigger during a fade is dropped whole, as FadeAndLoadScene would drop
            // its scene.
            if (!isLoadingNextLevel && !isFading)
            {
                isLoadingNextLevel = true;
                if (Singleton<GameManager>.Instance.AnalyticsObjRef.activeInHierarchy)
                {
                    Singleton<AnaliticsManager>.Instance.LevelComplete((int)Singleton<GameManager>.Instance.CurGameMode, Singleton<GameManager>.Instance.GameData.GetCurLevel(), Singleton<GameManager>.Instance.Timer, Singleton<GameManager>.Instance.GameData.Deaths, Singleton<GameManager>.Instance.GameData.PlayerHealth);
                }
                Singleton<GameManager>.Instance.InTransition();
                Singleton<GameManager>.Instance.ResetLevel();
                Singleton<GameManager>.Instance.ResetLevelStatus();
                Singleton<GameManager>.Instance.GameData.SetLevelCompleted(Singleton<GameManager>.Instance.GameData.GetCurLevel());
                //checking if is the last level in adventure mode
                if (Singleton<GameManager>.Instance.GameData.GetCurLevel() > Singleton<GameManager>.Instance.GameData.LastLevel - 1
                    && !Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus)   //IF NOT ON A BONUS LEVEL
                    || (Singleton<GameManager>.Instance.GameData.GetCurLevel() > 17
                    || (Singleton<GameManager>.Instance.CurGameMode == GameMode.Realixing  //CASE IN REALIXING
                    || Singleton<GameManager>.Instance.CurGameMode == GameMode.TimeForLife)   //OR IN TIMEFORLIFE
                    && Singleton<GameManager>.Instance.GameData.GetLevelCompleted() <= Singleton<GameManager>.Instance.GameData.GetCurLevel())
                    )
                {
                    if( Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus))
                    {
                        // Bonus progress is pinned at 17 once the end is reached.
                        Singleton<GameManager>.Instance.GameData.curBonusLevel = 17;
                    }
                    //returning the player to the congratulations page, scene name is "Congratulations and not "Level 0"

                    //Used by Stage Clear to return to the Congratulations screen
                    Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
                    Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();

                    FadeAndLoadScene("Congratulations");
                }
                else
                {
                    //not at the last level, play the game normally
                    if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus))
                    {
                        Singleton<GameManager>.Instance.GameData.curBonusLevel++;
                    }
                    else
                    {
                        Singleton<GameManager>.Instance.GameData.curLevel++; //will play the next level
                    }
                    // Door keys belong to one level, so a fresh list is started before the next
                    // one loads.
                    Singleton<GameManager>.Instance.GameData.HasDoorKeys = new System.Collections.Generic.List<int>();
                    Singleton<GameManager>.Instance.inCubicMatrixRoom = false;
                    Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();
                    FadeAndLoadScene(LevelDefaultName + Singleton<GameManager>.Instance.GameData.GetCurLevel());
                }

            }
        }

        public void ReturnToMainMenu()
        {
            Singleton<GameManager>.Instance.ResetLevel();
            Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();
            Singleton<GameManager>.Instance.InTransition();
            Singleton<GameManager>.Instance.ResetLevelData();
            Singleton<GameManager>.Instance.ResetLevelStatus();
            FadeAndLoadScene("MainMenu");
        }

        public void GameOverReturnToMainMenu()
        {
            Singleton<GameManager>.Instance.InTransition();
            Singleton<GameManager>.Instance.ResetGame();
            Singleton<GameManager>.Instance.ResetLevel();
            if (Singleton<GameManager>.Instance.GameData.Stage_LevelManager != null)
            {
                Debug.Log("Resetando Cubics e pergaminhos");
                Singleton<GameManager>.Instance.GameData.Stage_LevelManager.ResetLevel();
                Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();
            }
            //Resetting the intro story screen
            Singleton<GameManager>.Instance.GameData.ShowStoryIntro = Singleton<GameManager>.Instance.GameData.GetLastCheckpoint() <= 1;

            FadeAndLoadScene("MainMenu");
        }

        /// <summary>
        /// Method for loading the Cubic Matrix room
        /// </summary>
        public void LoadCubicMatrixScene()
        {
            Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();
            // Saving runs even if a fade is in progress and the scene change is then skipped.
            if (!isFading)
            {
                FadeAndLoadScene("CubicMatrix");
            }
        }

        /// <summary>
        /// Method for loading the Checkpoint room
        /// </summary>
        public void LoadCheckpointScene()
        {
            Singleton<GameManager>.Instance.GameData.StoreDataManager.SaveGame();
            if (!isFading)
            {
                FadeAndLoadScene("CheckpointRoom");
            }
        }
        #endregion

        /// <summary>
        /// FadeAndLoadScene start a fun of changing scenes including a fade in and out 
        /// </summary>
        /// <param name="sceneName"></param>
        public void FadeAndLoadScene(string sceneName)
        {
            // A request made while any fade runs is dropped, not queued.
            if (!isFading)
            {
                StartCoroutine(FadeAndSwitchScenes(sceneName));
            }
        }

        /// <summary>
        /// Turning off navigation events on every EventSystem stops gamepad input moving the UI
        /// selection during a fade.
        /// </summary>
        private static void SetInteractivity(bool bInteractable)
        {
            EventSystem[] aEventSystemList = FindObjectsOfType<EventSystem>();

            if (aEventSystemList != null)
            {

                foreach (var item in aEventSystemList)
                {
                    item.sendNavigationEvents = bInteractable;
                }
            }
        }

        //Worker function for loading and activating scenes
        IEnumerator LoadSceneAndSetActive(string sceneName)
        {
            // if the new scene and the current scene are the same, no need to do anything
            if (SceneManager.GetActiveScene().name == sceneName)
            {
                // Loading the active scene again is skipped, so a reload of the same level relies
                // on the unload step before it.
                yield return null;
            }
            else
            {
                // This runs once the scene manager is done loading the scene from async operation
                //The scene mode set to Additive makes sure that the current scene is not unloaded

                async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                // This allows the loading process to proceed as far as it can but not to 
                //automatically switch to the new scene once it's loaded.

                async.allowSceneActivation = false;

                // Loading Screen will appear until loaded is 1.

                while (!async.isDone)
                {
                    // Unity stops async progress at 0.9 while allowSceneActivation is false, so
                    // activation is allowed at that point or the loop would never end.
                    if (async.progress >= 0.9f)
                    {
                        async.allowSceneActivation = true;
                    }
                    yield return null;
                }
                //Setting active scene since we do not unload the scenes anymore
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
                isLoadingNextLevel = false;
            }
        }

        IEnumerator FadeAndSwitchScenes(string sceneName)
        {
            Singleton<GameManager>.Instance.InTransition();

            // Screen fade first, then loading canvas; the reverse order on the way back keeps the
            // switch hidden throughout.
            yield return StartCoroutine(FadeUnscaled(1f));

            yield return StartCoroutine(FadeUnscaledLoading(1f));

            // Call the event.
            if (BeforeSceneUnload != null)
            {
                BeforeSceneUnload();
            }

            // The active scene is unloaded before the new one loads; the manager's own scene never
            // becomes active, so it survives.
            yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);

            yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

            // Call the event.
            if (AfterSceneLoad != null)
            {
                AfterSceneLoad();
            }

            yield return StartCoroutine(FadeUnscaledLoading(0f));

            yield return StartCoroutine(FadeUnscaled(0f));
        }


        // Fade the scene in or out
        public IEnumerator Fade(float finalAlpha)
        {
            // Set the fading flag.
            isFading = true;
            SetInteractivity(false);
            // Make sure the Canves Group blocks raycasts into the scene.
            m_FaderCanvasGroup.blocksRaycasts = true;
            m_LoadingCanvas.blocksRaycasts = true;

            // Calculate how fast the Canvaz Group should fade.
            float fadeSpeed = Mathf.Abs(m_FaderCanvasGroup.alpha - finalAlpha) / m_FadeDuration;
            // While the Canvas Group is not appromimately the same as the final alpha...
            while (!Mathf.Approximately(m_FaderCanvasGroup.alpha, finalAlpha))
            {
                // ... move the Canvas Group's alpha towards it's target alpha. (with deltaTime)
                m_FaderCanvasGroup.alpha = Mathf.MoveTowards(m_FaderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.deltaTime);

                // ... wait for a new frame before reevaluating the while loop condition
                yield return null;
            }

            // The fade is now over so set the fading flag.
            isFading = false;
            SetInteractivity(true);
            // Make sure that nothing can be clicked when faded out of view.
            m_FaderCanvasGroup.blocksRaycasts = false;
            m_LoadingCanvas.blocksRaycasts = false;
        }

        private IEnumerator FadeUnscaled(float finalAlpha)
        {
            // Set the fading flag.
            isFading = true;
            SetInteractivity(false);
            // Make sure the Canves Group blocks raycasts into the scene.
            m_FaderCanvasGroup.blocksRaycasts = true;

            // Calculate how fast the Canvaz Group should fade.
            float fadeSpeed = Mathf.Abs(m_FaderCanvasGroup.alpha - finalAlpha) / m_FadeDuration;
            // While the Canvas Group is not appromimately the same as the final alpha...
            while (!Mathf.Approximately(m_FaderCanvasGroup.alpha, finalAlpha))
            {
                // ... move the Canvas Group's alpha towards it's target alpha. (with Unscaled Delta Time)
                m_FaderCanvasGroup.alpha = Mathf.MoveTowards(m_FaderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.unscaledDeltaTime);

                // ... wait for a new frame before reevaluating the while loop condition
                yield return null;
            }

            // The fade is now over; a black screen still hides a scene switch, so the flag,
            // the navigation block and the raycast block stay until it fades back.
            isFading = finalAlpha > 0f;
            SetInteractivity(finalAlpha == 0f);
            m_FaderCanvasGroup.blocksRaycasts = finalAlpha > 0f;
        }

        private IEnumerator FadeUnscaledLoading(float finalAlpha)
        {
            // Set the fading flag.
            isFading = true;
            // Make sure the Canves Group blocks raycasts into the scene.
            m_LoadingCanvas.blocksRaycasts = true;

            // Calculate how fast the Canvaz Group should fade.
            float fadeSpeed = Mathf.Abs(m_LoadingCanvas.alpha - finalAlpha) / m_FadeDuration;
            // While the Canvas Group is not appromimately the same as the final alpha...
            while (!Mathf.Approximately(m_LoadingCanvas.alpha, finalAlpha))
            {
                // ... move the Canvas Group's alpha towards it's target alpha.
                m_LoadingCanvas.alpha = Mathf.MoveTowards(m_LoadingCanvas.alpha, finalAlpha, fadeSpeed * Time.unscaledDeltaTime);

                // ... wait for a new frame before reevaluating the while loop condition
                yield return null;
            }

            // The fade is now over; while the loading screen shows, the switch is still running.
            isFading = finalAlpha > 0f;
            // Make sure that nothing can be clicked when faded out of view.
            m_LoadingCanvas.blocksRaycasts = false;
        }
    }
}

using System;
using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Lives in the persistent scene: holds the game data, the mode and the state, raises the state
    /// events and runs the TimeForLife bomb.
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {
        public GameGlobalData GameData;
        public GameMode CurGameMode;
        public GameState CurGameState { get; private set; }

        public bool inCubicMatrixRoom;
        public bool LeavingCubicMatrixRoom;
        public bool IsTrueCubicMatrix;

        [Header("Time For Life")]
        public float Timer;
        public float BaseTime;

        [Header("Services")]
        public GameObject AnalyticsObjRef;
        public GameObject SteamObjRef;

        public event Action OnGamePlay;
        public event Action OnPause;
        public event Action OnTransitioning;
        public event Action OnPlayerDeath;

        /// <summary>
        /// The level's LevelManager, which registers itself on the game data; a destroyed one reads
        /// as null.
        /// </summary>
        public LevelManager CurLevelSaver
        {
            get { return GameData.Stage_LevelManager; }
        }

        void Start()
        {
            // The handlers of a scene's objects go with the scene, including the rooms, which are
            // entered without ResetLevel.
            Singleton<SceneLoadManager>.Instance.BeforeSceneUnload += ResetLevel;
        }

        void Update()
        {
            // The bomb only counts down while playing inside a level's maze.
            if (CurGameMode == GameMode.TimeForLife && CurGameState == GameState.Gameplay && CurLevelSaver != null
                && Singleton<MazeController>.Instance.InMaze && Timer > 0f)
            {
                Timer = Mathf.Max(Timer - Time.deltaTime, 0f);
                GameData.Stage_CurStageTime = Timer;
                GameData.Stage_PlayerTime = (int)(CurLevelSaver.BombTimer - Timer);

                if (Timer <= 0f)
                {
                    Singleton<Player>.Instance.Die(DeathType.Explode, "TimeBomb", 1f);
                }
            }
        }

        public void InGamePlay()
        {
            CurGameState = GameState.Gameplay;
            Time.timeScale = 1f;
            OnGamePlay?.Invoke();
        }

        /// <summary>
        /// Pause stops game time; scene fades run on unscaled time, so a scene can still be left.
        /// </summary>
        public void InGamePause()
        {
            CurGameState = GameState.Pause;
            Time.timeScale = 0f;
            OnPause?.Invoke();
        }

        public void InTransition()
        {
            CurGameState = GameState.InTransition;
            OnTransitioning?.Invoke();
        }

        /// <summary>
        /// Called when the death animation ends: with no health left the game is over, otherwise the
        /// level starts again.
        /// </summary>
        public void InPlayerDeath()
        {
            OnPlayerDeath?.Invoke();

            if (GameData.PlayerHealth < 0)
            {
                CurGameState = GameState.GameOver;
                Singleton<UIManager>.Instance.ShowGameOverUI();
            }
            else
            {
                Singleton<SceneLoadManager>.Instance.ReloadLevel();
            }
        }

        public void SetTimer(float timer)
        {
            Timer = timer;
        }

        /// <summary>
        /// Back to the start of a run in the current mode, keeping progress: the run restarts from
        /// the last checkpoint.
        /// </summary>
        public void ResetGame()
        {
            GameData.SetModeHealth();
            GameData.BoostPoints = 0;
            GameData.boostCharged = false;
            GameData.HasDoorKeys.Clear();
            GameData.MapPieces.Clear();

            if (CurGameMode == GameMode.Bonus)
            {
                GameData.curBonusLevel = Mathf.Max(GameData.GetLastCheckpoint(), 17);
            }
            else
            {
                GameData.curLevel = Mathf.Max(GameData.GetLastCheckpoint(), 1);
            }
        }

        /// <summary>
        /// Runs on every scene change: the handlers and pending calls of the scene being left are
        /// dropped, and game time runs again.
        /// </summary>
        public void ResetLevel()
        {
            OnGamePlay = null;
            OnPause = null;
            OnTransitioning = null;
            OnPlayerDeath = null;
            CancelInvoke();
            Time.timeScale = 1f;
        }

        /// <summary>
        /// A stage has ended: its statistics start over.
        /// </summary>
        public void ResetLevelStatus()
        {
            GameData.Stage_LastKilledBy = "";
            GameData.Stage_CurStageTime = 0;
            GameData.Stage_CubicsCollected = 0;
            GameData.Stage_BoostsUsed = 0;
            GameData.Stage_Deaths = 0;
            GameData.Stage_LivesGain = 0;
            GameData.Stage_PlayerTime = 0;
            GameData.Stage_Saved = 0;
            Timer = 0;
        }

        /// <summary>
        /// Back to the main menu: the abandoned level's items and room flags are cleared.
        /// </summary>
        public void ResetLevelData()
        {
            GameData.HasDoorKeys.Clear();
            GameData.MapPieces.Clear();
            inCubicMatrixRoom = false;
            LeavingCubicMatrixRoom = false;
            IsTrueCubicMatrix = false;
        }
    }
}

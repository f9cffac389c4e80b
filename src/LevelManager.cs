/*
 * Sets up a level scene according to the current game mode and watches for the player entering the
 * maze. On start it registers itself and the map piece count in the shared game data. It then
 * either restores or resets the bomb timer for TimeForLife, or strips out hazards for Realixing.
 * Each frame it applies the mode's maze-entry effect once the maze is entered. When the game
 * returns from the cubic matrix room, it moves the player back, resets traps, opens locked doors
 * and carries the remaining timer over. It also counts collected cubics and reactivates objects on
 * a game-over reset.
 */
using System.Collections.Generic;

using UnityEngine;

namespace RalbeTec.SMC
{
    public class LevelManager : MonoBehaviour
    {

        [Header("Maps In this Level")]
        [SerializeField]
        private int m_MapPieces;

        /// <summary>
        /// These objects are used only in Realixing mode, and null entries are skipped.
        /// </summary>
        [Header("Relaxing Mode")]
        [SerializeField]
        private List<GameObject> m_ObjetsToDesable;

        [SerializeField]
        private List<GameObject> m_ObjetsToEnable;

        [SerializeField]
        GameObject m_BridgesContainer;

        /// <summary>
        /// These traps and doors are reset and opened in AdjustLevelWhenLeavingCubicMatrixRoom each
        /// time the game returns from the cubic matrix room.
        /// </summary>
        [Header("Going Back to Maze")]
        [SerializeField]
        private List<FallingGround> m_ConductionTrapList;

        [SerializeField]
        private List<LockedDoor> m_LockedDoorList;

        /// <summary>
        /// ResetLevel reactivates the direct children of each object in this list.
        /// </summary>
        [Header("Game Over Reseter")]
        [SerializeField]
        private List<GameObject> m_GameobjectsToResetList;

        [Header("Time For Life")]
        public float BombTimer = 60f;

        /// <summary>
        /// Set once the maze-entry effect has run, so that effect fires at most once for this
        /// LevelManager.
        /// </summary>
        private bool active = false;

        /// <summary>
        /// Running in Awake clears ShowStoryIntro for these three modes before any Start in the
        /// same loaded scene reads it, such as UIManager's, which opens the story intro when the
        /// flag is set.
        /// </summary>
        void Awake()
        {
            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                case GameMode.Realixing:
                    Singleton<GameManager>.Instance.GameData.ShowStoryIntro = false;
                    break;
                case GameMode.TimeForLife:
                    Singleton<GameManager>.Instance.GameData.ShowStoryIntro = false;
                    break;
                case GameMode.Hardcore:
                    Singleton<GameManager>.Instance.GameData.ShowStoryIntro = false;
                    break;
                default:
                    break;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            //Updating Level Manager on Game Manager
            Singleton<GameManager>.Instance.GameData.Stage_LevelManager = this;
            //Updating number of Map pieces
            Singleton<GameManager>.Instance.GameData.Stage_MapPieces = m_MapPieces;
            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                // A stage time above 10 s counts as time carried over, and 10 or less as a fresh
                // or failed run. For example, 35 gives BaseTime 35, while 8 resets both BaseTime
                // and Timer to BombTimer (60 by default).
                case GameMode.TimeForLife:
                    // checking if not dieing
                    if (Singleton<GameManager>.Instance.GameData.Stage_CurStageTime > 10f)
                    {
                        //getting the current time for the bomb timer
                        Debug.Log("Stage_CurStageTime: " + Singleton<GameManager>.Instance.GameData.Stage_CurStageTime);
                        Singleton<GameManager>.Instance.BaseTime = Singleton<GameManager>.Instance.GameData.Stage_CurStageTime;
                    }
                    else
                    {
                        //if resetted sets the base time as default
                        Debug.Log("Level manager Start reset timer ");
                        Singleton<GameManager>.Instance.BaseTime = BombTimer;
                        Singleton<GameManager>.Instance.Timer = Singleton<GameManager>.Instance.BaseTime;
                    }

                    // This guards against starting with under 10 s left: a Timer of 4 with a
                    // BaseTime of 35 is raised to 35.
                    if (Singleton<GameManager>.Instance.Timer < 10f)
                        Singleton<GameManager>.Instance.Timer = Singleton<GameManager>.Instance.BaseTime;
                    break;
                case GameMode.Realixing:
                    //desables all themapped gameobjects from the list
                    foreach (var item in m_ObjetsToDesable)
                    {
                        // Unassigned or destroyed entries test false and are skipped.
                        if (item)
                            item.SetActive(false);
                    }
                    //enables all mapped objects from the list
                    foreach (var item in m_ObjetsToEnable)
                    {
                        if (item)
                            item.SetActive(true);
                    }
                    if (m_BridgesContainer != null)
                    {
                        //checkind each child of the bridge container
                        foreach (Transform bridge in m_BridgesContainer.transform)
                        {
                            // Inactive bridges are left untouched.
                            if (bridge.gameObject.activeInHierarchy)
                            {
                                FallingGround fallingGround = bridge.GetComponent<FallingGround>();
                                if (fallingGround)
                                {
                                    //desables the falling behaviour script
                                    fallingGround.enabled = false;
                                    //desables all the childs of the bridge
                                    for (int i = 1; i < bridge.childCount; i++)
                                    {
                                        // The loop starts at index 1, so the first child of each
                                        // bridge stays active while every later child is hidden.
                                        bridge.GetChild(i).gameObject.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        void Update()
        {
            //checking if player enters the maze
            if (Singleton<MazeController>.Instance.InMaze && !active)
            {
                // This waits while a return from the cubic matrix room is pending. The block below
                // clears that flag and sets InMaze in the same frame, so on the next frame this
                // branch runs. In TimeForLife, with a stage time above 10, it then arms the bomb
                // with the BaseTime that was copied from Timer.
                if (!Singleton<GameManager>.Instance.LeavingCubicMatrixRoom)
                {
                    active = true;
                    switch (Singleton<GameManager>.Instance.CurGameMode)
                    {
                        case GameMode.TimeForLife:
                            if (Singleton<GameManager>.Instance.GameData.Stage_CurStageTime > 10f)
                            {
                                //activating the bomb with the stored base time
                                Debug.Log("entrou no lab: " + Singleton<GameManager>.Instance.BaseTime);
                                Singleton<Player>.Instance.ActivateBomb(Singleton<GameManager>.Instance.BaseTime);
                            }
                            else
                            {
                                Debug.Log("entrou no lab: " + BombTimer);
                                Singleton<Player>.Instance.ActivateBomb(BombTimer);
                            }
                            break;
                        case GameMode.Realixing:
                            Singleton<Player>.Instance.Angel();
                            break;
                        default:
                            break;
                    }
                }
            }

            //Leaving the cubic matrix room
            if (Singleton<GameManager>.Instance.LeavingCubicMatrixRoom)
            {
                //Data control
                Singleton<GameManager>.Instance.LeavingCubicMatrixRoom = false;
                // InMaze is forced on so the HUD and the maze-entry branch treat the player as
                // inside the maze without waiting for MazeController's trigger.
                Singleton<MazeController>.Instance.InMaze = true;
                if (Singleton<GameManager>.Instance.CurGameMode != GameMode.Realixing)
                {
                    Singleton<UIManager>.Instance.ShowHUD();
                }
                //Changes player position to the set one
                Singleton<Player>.Instance.transform.position = Singleton<GameManager>.Instance.GameData.LastPlayerPosition;

                // This runs after the player has been moved back to LastPlayerPosition; it resets
                // the falling-ground traps and opens the locked doors.
                AdjustLevelWhenLeavingCubicMatrixRoom();

                //Checking if levelHasTimer with the it's timers
                switch (Singleton<GameManager>.Instance.CurGameMode)
                {
                    case GameMode.TimeForLife:
                        // The time left on leaving the room becomes the new base, so the bomb
                        // resumes from there instead of restarting at BombTimer.
                        Singleton<GameManager>.Instance.BaseTime = Singleton<GameManager>.Instance.Timer;
                        Debug.Log("saiu da matriz cubica: " + Singleton<GameManager>.Instance.Timer);
                        break;
                    case GameMode.Realixing:
                        Singleton<Player>.Instance.Angel();
                        break;
                    default:
                        break;
                }
            }
        }

        private void AdjustLevelWhenLeavingCubicMatrixRoom()
        {
            foreach (var item in m_ConductionTrapList)
            {
                if (item)
                {
                    item.ResetTrap();
                }
            }

            foreach (var item in m_LockedDoorList)
            {
                if (item)
                    item.DoorOpen();
            }

        }

        /// <summary>
        /// Counts a collected cubic and adds a boost point; every HealthPrice cubics are spent on
        /// an extra life.
        /// </summary>
        public void AddCubic()
        {
            GameGlobalData data = Singleton<GameManager>.Instance.GameData;
            data.Stage_CubicsCollected++;
            data.CubicsCollected++;
            data.CubicsCollectedAchievement++;
            data.BoostPoints++;

            // At most one life is granted per call. With HealthPrice 10 and CubicsCollected at 9,
            // this call raises it to 10, spends it back to 0 and adds one health.
            // Stage_CubicsCollected and the achievement count are never reduced.
            if (data.CubicsCollected >= data.HealthPrice)
            {
                data.CubicsCollected -= data.HealthPrice;
                Singleton<Player>.Instance.AddHealth(1);
            }
        }

        public void ResetLevel()
        {
            foreach (var item in m_GameobjectsToResetList)
            {
                if (item)
                {
                    // Only direct children are reactivated; the listed object itself and any
                    // deeper descendants keep their state.
                    for (int i = 0; i < item.transform.childCount; i++)
                    {
                        item.transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }

        }
    }
}

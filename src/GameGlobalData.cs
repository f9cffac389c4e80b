/*
 * Holds the run's progress, stage counters, player status, text assets and puzzle pools in one
 * asset, and moves a chosen set of those fields to and from two SaveData stores. SetStorage must
 * run first: it keeps the StoreDataManager that Save, SaveGlobal, LoadGame, LoadGlobal and Clear
 * all call into, and hooks Save onto that manager's Save event. Per-slot values go to m_SaveData
 * and cross-slot values to m_SaveGlobalData. Save writes both, and LoadGame reads both, global
 * first. Several methods branch on GameManager's current mode, so that mode must be set before
 * they run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    public class GameGlobalData : ScriptableObject
    {
        [Header("Steam Stats")]
        public string       PlayerID; 

        /// <summary>
        /// Outside Bonus mode GetCurLevel reads this field from GameManager's GameData. Save and
        /// LoadGame keep it per slot, and Clear sets it back to 1.
        /// </summary>
        public int          curLevel = 1;
        /// <summary>
        /// Bonus mode uses this instead of curLevel. Save and LoadGame do not touch it, and Clear
        /// sets it back to 17, the same as this default.
        /// </summary>
        public int          curBonusLevel = 17;

        public int          Score;
        public int          Deaths;
        public int          LivesGain;          //Total vidas que o player completou ou perdeu
        public int          SavesMade;          //N de vezes que o player usou o save state  ou permitiu o save ameatico de estado

        public float        TimePlayed;         //Tempo total jogado

        [Header("Stage Stats")]
        public string       Stage_LastKilledBy;
        public float        Stage_CurStageTime;
        public int          Stage_CubicsCollected;
        public int          Stage_BoostsUsed;

        public int          Stage_Deaths;
        public int          Stage_LivesGain;    // Vidas ganhas no stage
        public int          Stage_PlayerTime;   // Tempo q o player demorou para completar o lvl

        public int          Stage_Saved;        //qntas vezes foi salvo na fase
        public int          Stage_MapPieces;
        public LevelManager Stage_LevelManager;

        [Header("Game Status")]
        public int          m_LevelsCompletedAdventure;
        public int          m_LevelsCompletedTimeForLife;
        public int          m_LevelsCompletedHardcore;
        public int          m_LevelsCompletedRelaxing;

        /// <summary>
        /// Bonus mode uses LastBonusCheckpoint and every other mode uses LastCheckpoint.
        /// SetLastCheckpoint keeps the larger value. Only LastCheckpoint is saved per slot.
        /// </summary>
        public int          LastBonusCheckpoint;
        public int          LastCheckpoint;

        [Header("Player Status")]
        public int          PlayerHealth =      2;
        public int          CubicsCollectedAchievement;
        /// <summary>
        /// CubicsCollectedAchievement is kept in the global store, so it survives slot changes,
        /// while CubicsCollected is not saved here. Clear zeroes both.
        /// </summary>
        public int          CubicsCollected;
        public Vector2      LastPlayerPosition;
        public bool         boostCharged;
        public int          BoostPoints;

        public int          LastLevel = 16;

        public bool         ShowStoryIntro = true;

        /// <summary>
        /// SetModeHealth overwrites HealthPrice with 30 or 50 depending on the mode. BoostPrice is
        /// never changed in this class.
        /// </summary>
        public int          HealthPrice = 30;
        public int          BoostPrice = 50;

        [Header("Player Items")]
        public List<int>    HasDoorKeys;
        public List<int>    MapPieces;

        [Header("Text Data")]
        public TextData     Text_CommonWords;
        public TextData     Text_Loading;
        public TextData     Text_UIMainMenu;
        public TextData     Text_UIBonusStage;
        public TextData     Text_UIStageClear;
        public TextData     Text_UIPause;
        public TextData     Text_UIGameOver;
        public TextData     Text_UIHUD;
        public TextData     Text_StoryIntro;
        public TextData     Text_Congratulations;

        public TextData     Text_CheckpointStandartQuestions;
        public TextData     Text_CheckpointStandartAnswers;
        public TextData     Text_CubicMatrixStandartQuestions;
        public TextData     Text_CubicMatrixStandartAnswers;
        public TextData     Text_UIEndGame;
        public TextData     Text_UIFakeCubicMatrix;

        [Header("Puzzles")]
        public List<PuzzleData> Puzzles;
        /// <summary>
        /// GetPuzzleQuestion draws from PuzzlesQuestion and moves each drawn entry to
        /// PuzzlesQuestionUsed. Puzzles itself is not read in this class.
        /// </summary>
        public List<PuzzleData> PuzzlesQuestion;
        public List<PuzzleData> PuzzlesQuestionUsed;

        [Header("Game Settings")]
        public Languages                    GameLanguage;                            

        [SerializeField]
        private SaveData m_SaveData;
        [SerializeField]
        private SaveData m_SaveGlobalData;
        public StoreDataManager StoreDataManager { get; private set; }

        public SaveData SaveData { get => m_SaveData; }
        public SaveData SaveGlobalData { get => m_SaveGlobalData; }

        /// <summary>
        /// Must run before any save, load or Clear call. Each call adds one more subscription of
        /// Save to the target's Save event, and OnDisable removes one.
        /// </summary>
        public void SetStorage(StoreDataManager target)
        {
            StoreDataManager = target;
            StoreDataManager.Save += Save;
        }

        public void Save()
        {
            // Global values are written and handed to StoreDataManager.SaveGameGlobal before any
            // per-slot key is written.
            SaveGlobal();

            m_SaveData.Save("PlayerHealth", PlayerHealth);
            m_SaveData.Save("BoostPoints", BoostPoints);
            m_SaveData.Save("boostCharged", boostCharged);
            m_SaveData.Save("curLevel", curLevel);
            m_SaveData.Save("ShowStoryIntro", ShowStoryIntro);
            // These key names must match the ones LoadGame reads, including the space in "Last
            // Checkpoint".
            m_SaveData.Save("Last Checkpoint", LastCheckpoint);


            // The running Deaths, LivesGain and SavesMade totals are kept per slot, not in the
            // global store.
            m_SaveData.Save("Steam_Deaths", Deaths);
            m_SaveData.Save("Steam_LivesGain", LivesGain);
            m_SaveData.Save("Steam_SavesMade", SavesMade);

            // The stage timer is written only in TimeForLife mode. In other modes this key is not
            // written.
            if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.TimeForLife))
            { m_SaveData.Save("Stage_CurStageTime", Stage_CurStageTime); }
        }

        public void SaveGlobal()
        {
            m_SaveGlobalData.Save("Levels Completed Adventure", m_LevelsCompletedAdventure);
            m_SaveGlobalData.Save("Levels Completed TimeForLife", m_LevelsCompletedTimeForLife);
            m_SaveGlobalData.Save("Levels Completed Hardcore", m_LevelsCompletedHardcore);
            m_SaveGlobalData.Save("Levels Completed Relaxing", m_LevelsCompletedRelaxing);
            m_SaveGlobalData.Save("CubicsCollectedAchievement", CubicsCollectedAchievement);

            m_SaveGlobalData.Save("TimePlayed", TimePlayed);

            // Stored as the enum's int value, which LoadGlobal casts back, so changing the order
            // of Languages would change what saved numbers mean.
            m_SaveGlobalData.Save("GameLanguage", (int)GameLanguage);

            StoreDataManager.SaveGameGlobal();
        }

        /// <summary>
        /// Removes the subscription added by SetStorage. The null check covers an asset that is
        /// disabled before SetStorage has run.
        /// </summary>
        void OnDisable()
        {
            if(StoreDataManager != null)
            {
                StoreDataManager.Save -= Save;
            }
        }

        public void LoadGame(int slot)
        {
            // Global values come first. StoreDataManager then loads the given slot, so the Load
            // calls below read that slot's data.
            LoadGlobal();
            StoreDataManager.LoadGame(slot);

            // Each field is replaced only when Load returns true, so a key missing from the slot
            // leaves the field's current value. The local's start value is never applied on a
            // miss.
            int health = 0;
            if (m_SaveData.Load("PlayerHealth", ref health))
            {
                PlayerHealth = health;
            }

            int points = 0;
            if (m_SaveData.Load("BoostPoints", ref points))
            {
                BoostPoints = points;
            }

            bool boost = false;
            if(m_SaveData.Load("boostCharged", ref boost))
            {
                boostCharged = boost;
            }

            int curlvl = 1;
            if (m_SaveData.Load("curLevel", ref curlvl))
            {
                curLevel = curlvl;
            }

            int lastCheckpoint = 0;
            if (m_SaveData.Load("Last Checkpoint", ref lastCheckpoint))
            {
                LastCheckpoint = lastCheckpoint;
            }

            bool showIntro = true;
            if (m_SaveData.Load("ShowStoryIntro", ref showIntro))
            {
                ShowStoryIntro = showIntro;
            }

            int deaths = 0;
            if (m_SaveData.Load("Steam_Deaths", ref deaths))
            {
                Deaths = deaths;
            }

            int livesGain = 0;
            if (m_SaveData.Load("Steam_LivesGain", ref livesGain))
            {
                LivesGain = livesGain;
            }

            int saves = 0;
            if (m_SaveData.Load("Steam_SavesMade", ref saves))
            {
                SavesMade = saves;
            }

            // Uses the mode that is current at load time, the same check Save uses.
            if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.TimeForLife))
            {
                float time = 0;
                if (m_SaveData.Load("Stage_CurStageTime", ref time))
                {
                    Stage_CurStageTime = time;
                }
            }

        }
        public void LoadGlobal()
        {
            // StoreDataManager loads the global data first. Each value below then follows the same
            // keep-on-miss rule as LoadGame.
            StoreDataManager.LoadGameGlobal();

            // Level Completed
            int levelCompletedA = 0;
            if (m_SaveGlobalData.Load("Levels Completed Adventure", ref levelCompletedA))
            {
                m_LevelsCompletedAdventure = levelCompletedA;
            }

            int levelCompletedTimeForLife = 0;
            if (m_SaveGlobalData.Load("Levels Completed TimeForLife", ref levelCompletedTimeForLife))
            {
                m_LevelsCompletedTimeForLife = levelCompletedTimeForLife;
            }

            int levelCompletedH = 0;
            if (m_SaveGlobalData.Load("Levels Completed Hardcore", ref levelCompletedH))
            {
                m_LevelsCompletedHardcore = levelCompletedH;
            }

            int levelCompletedR = 0;
            if (m_SaveGlobalData.Load("Levels Completed Relaxing", ref levelCompletedR))
            {
                m_LevelsCompletedRelaxing = levelCompletedR;
            }

            // Cubics Collected
            int cubicsCollected = 0;
            if (m_SaveGlobalData.Load("CubicsCollectedAchievement", ref cubicsCollected))
            {
                CubicsCollectedAchievement = cubicsCollected;
            }


            // TimePlayed
            float timePlayed = 0;
            if (m_SaveGlobalData.Load("TimePlayed", ref timePlayed))
            {
                TimePlayed = timePlayed;
            }


            int gameLanguage = 0;
            if (m_SaveGlobalData.Load("GameLanguage", ref gameLanguage))
            {
                GameLanguage = (Languages)gameLanguage;
            }
        }
        //Set the level compleated for the steam funcionality and archivements / must be called whe the level is cleared
        public void SetLevelCompleted(int value)
        {
            // Set only when an achievement is newly unlocked, so stats and achievements are stored
            // at most once per call, and not at all when nothing changed.
            bool save = false;

            // Only the four modes below count. Bonus and any other mode change nothing.
            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                case GameMode.Adventure:
                        // A value at or below the recorded best changes nothing, not even the
                        // achievement check. Adventure maps value to index value - 1: level 1
                        // gives 0 and level 16 gives 15, and level 16 also unlocks 16.
                        if (m_LevelsCompletedAdventure < value)
                        {
                            m_LevelsCompletedAdventure = value;

                            // Achievements are touched only while GameManager's SteamObjRef is
                            // active in the hierarchy. Otherwise the best value is still raised,
                            // but nothing is unlocked.
                            if (Singleton<GameManager>.Instance.SteamObjRef.activeInHierarchy)
                            {
                                if(!HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(value -1).isAchieved)
                                {
                                    HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(value - 1);
                                    save = true;
                                }

                                if (value == 16 && !HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(16).isAchieved)
                                {
                                    HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(16);
                                    save = true;
                                }

                            }
                        }
                    break;
                case GameMode.Hardcore:
                        if (m_LevelsCompletedHardcore < value)
                        {
                            m_LevelsCompletedHardcore = value;

                            if (Singleton<GameManager>.Instance.SteamObjRef.activeInHierarchy)
                            {
                                // Values 17 and 18 use value + 34, giving 51 and 52. Every other
                                // value uses value + 33, so 1 gives 34 and 16 gives 49, and 16
                                // also unlocks 50.
                                if ( value > 16 && value < 19)
                                {
                                    if (!HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(value + 34).isAchieved) 
                                    {
                                        HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(value + 34);
                                        save = true;
                                    }
                                        
                                }
                                else
                                {
                                    if (!HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(value + 33).isAchieved) 
                                    {
                                        HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(value + 33);
                                        save = true;
                                    }
                                            

                                    if (value == 16 && !HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(50).isAchieved)
                                    {
                                        HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(50);
                                        save = true;
                                    } 

                                }
                            }
                        }
                    break;
                case GameMode.TimeForLife:
                        if (m_LevelsCompletedTimeForLife < value)
                        {
                            m_LevelsCompletedTimeForLife = value;

                            if (Singleton<GameManager>.Instance.SteamObjRef.activeInHierarchy)
                            {
                                // TimeForLife uses value + 16: level 1 gives 17 and level 16 gives
                                // 32, and level 16 also unlocks 33.
                                if(!HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(value + 16).isAchieved)
                                {
                                    HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(value + 16);
                                    save = true;
                                }
                                    

                                if (value == 16 && !HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(33).isAchieved)
                                {
                                    HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(33);
                                    save = true;
                                }
                                    
                            }
                        }
                    break;
                case GameMode.Realixing:
                        // Only values below 3 are recorded here. With value + 52, value 1 gives 53
                        // and value 2 gives 54.
                        if (m_LevelsCompletedRelaxing < value && value < 3)
                        {
                            m_LevelsCompletedRelaxing = value;

                            if (Singleton<GameManager>.Instance.SteamObjRef.activeInHierarchy)
                            {
                                if(!HeathenEngineering.SteamTools.SteamworksFoundationManager._GetAchievement(value + 52).isAchieved)
                                {
                                    HeathenEngineering.SteamTools.SteamworksFoundationManager._UnlockAchievement(value + 52);
                                    save = true;
                                }
                                    
                                
                            }
                        }
                    break;         
            }

            // One store call commits every unlock made above.
            if (save)
            {
            HeathenEngineering.SteamTools.SteamworksFoundationManager._StoreStatsAndAchievements();
            }

        }

        //Set the las checkpoint cleared for the stat saving 
        public void SetLastCheckpoint(int value)
        {
            // The larger value wins, so reaching an earlier checkpoint again never moves the
            // counter back. Bonus mode has its own counter.
            if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus))
            {
                if(LastBonusCheckpoint < value)
                {
                    LastBonusCheckpoint = value;
                }
            }
            else
            {
                if(LastCheckpoint < value)
                {
                    LastCheckpoint = value;
                }
            }

        }

        //Get the last level that hbas been cleaer gor the sttand gallery
        public int GetLevelCompleted()
        {
            // Only the Adventure count is returned, whatever the current mode.
            return m_LevelsCompletedAdventure;
        }

        public int GetCurLevel()
        {
            // Both branches read GameManager's GameData, which is this asset only if GameManager
            // holds this instance.
            if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus))
            {
                return Singleton<GameManager>.Instance.GameData.curBonusLevel;
            }else { return Singleton<GameManager>.Instance.GameData.curLevel; }
        }

        //Set the last checkpoint returning the number of the lvl acording if its the bonus or not
        public int GetLastCheckpoint()
        {
            // Uses the same Bonus/other split as SetLastCheckpoint.
            if (Singleton<GameManager>.Instance.CurGameMode.Equals(GameMode.Bonus))
            {
                return LastBonusCheckpoint;
            }else { return LastCheckpoint; }
        }

        public void Clear()
        {
            // Resets the run to a new game. Score, PlayerID, BoostPrice, Stage_LevelManager,
            // LastLevel, the text assets and the puzzle lists are left as they are.
            Stage_CurStageTime =    0;
            Stage_LastKilledBy =    "";
            Stage_CubicsCollected = 0;
            Stage_BoostsUsed =      0;

            Stage_Deaths =          0;
            Stage_LivesGain =       0;
            Stage_PlayerTime =      0;
            Stage_Saved =           0;

            Stage_MapPieces = 0;

            curBonusLevel = 17;

            LastBonusCheckpoint = 0;

            Deaths = 0;
            LivesGain = 0;
            SavesMade = 0;
            TimePlayed = 0;

            BoostPoints = 0;
            boostCharged = false;
            LastCheckpoint = 0;

            m_LevelsCompletedAdventure = 0;
            m_LevelsCompletedTimeForLife = 0;
            m_LevelsCompletedHardcore = 0;
            m_LevelsCompletedRelaxing = 0;

            CubicsCollected = 0;
            HasDoorKeys.Clear();
            MapPieces.Clear();
            CubicsCollectedAchievement = 0;

            curLevel = 1;
            ShowStoryIntro = true;
            LastPlayerPosition = Vector2.zero;

            GameLanguage = Languages.English;

            // Health and health price depend on the mode that is current when Clear runs.
            SetModeHealth();

            // After the fields are reset, the slot store is reset and StoreDataManager clears the
            // global data and slots 0 to 3.
            m_SaveData.Reset();
            StoreDataManager.ClearGlobal();
            StoreDataManager.Clear(0);
            StoreDataManager.Clear(1);
            StoreDataManager.Clear(3);
            StoreDataManager.Clear(2);
        }

        /// <summary>
        /// Sets the starting health and health price of the current mode; Clear and
        /// GameManager.ResetGame both use it.
        /// </summary>
        public void SetModeHealth()
        {
            // Bonus and any other mode not listed leave both values unchanged.
            switch (Singleton<GameManager>.Instance.CurGameMode)
            {
                case GameMode.Adventure:
                    PlayerHealth = 2;
                    HealthPrice = 30;
                    break;
                case GameMode.Hardcore:
                    PlayerHealth = 1;
                    HealthPrice = 50;
                    break;
                case GameMode.TimeForLife:
                    PlayerHealth = 2;
                    HealthPrice = 30;
                    break;
                case GameMode.Realixing:
                    PlayerHealth = 2;
                    HealthPrice = 50;
                    break;
            }
        }



        public bool HasDoorKey (int number)
        {
            // Linear search. A number listed more than once still just returns true.
            return HasDoorKeys.Exists(x => x.Equals(number));
        }



        //Puzzle

        public PuzzleData GetPuzzleQuestion()
        {
            // Once every question has been drawn, the used list is copied into a new pool and
            // emptied, so questions repeat only after all have appeared. Example: with three
            // questions, the first three calls return each one once in random order, and the
            // fourth call starts a new round.
            if (PuzzlesQuestion.Count.Equals(0) )
            {
                PuzzlesQuestion = new List<PuzzleData>(PuzzlesQuestionUsed);
                PuzzlesQuestionUsed.Clear();
            }

            // Random.Range with ints excludes the upper bound, giving an index from 0 to Count -
            // 1. At least one puzzle must be in one of the two lists.
            int number = Random.Range(0, PuzzlesQuestion.Count);
            
            PuzzleData retorno = PuzzlesQuestion[number];

            PuzzlesQuestionUsed.Add(retorno);
            PuzzlesQuestion.RemoveAt(number);

            return retorno;
        }
    }

}

/*
 * Plays the game through scripted input and direct calls, then checks the active scene, the fields
 * of Game.Data, save files in Application.persistentDataPath, achievements and leaderboard
 * entries. Every test starts with Game.EnterLevel or Game.Start. The private helpers walk the
 * player to the cubic matrix room or the checkpoint room with timed commands, set the current
 * level's puzzle type, submit answers, and build a falling-ground trap. The routes depend on
 * timing: "wait n" lets n seconds of game time pass, so any change to the level layout or the
 * player's speed makes the helpers stop short or overshoot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeathenEngineering.SteamTools;
using RalbeTec.SMC.Example;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace RalbeTec.SMC.Tests
{
    public class RoomsProgressAndSaveTests
    {
        /// <summary>
        /// Read again on each use, because tests load and unload scenes in the middle of a test.
        /// </summary>
        private static string Scene => SceneManager.GetActiveScene().name;
        private static Player Player => Singleton<Player>.Instance;
        /// <summary>
        /// Null whenever the active scene has no CubicMatrix, so read it only while in that room.
        /// </summary>
        private static CubicMatrix Matrix => Object.FindObjectOfType<CubicMatrix>();

        /// <summary>
        /// First throws when no object has the name; when names repeat, the first one AllObjects
        /// yields wins.
        /// </summary>
        private static GameObject Obj(string name) => Commands.AllObjects().First(g => g.name == name);

        /// <summary>
        /// activeInHierarchy is false when the object or any of its parents is inactive.
        /// </summary>
        private static bool On(string name) => Obj(name).activeInHierarchy;

        private static bool Achieved(int i) => SteamworksFoundationManager._GetAchievement(i).isAchieved;

        /// <summary>
        /// Checks only that the file exists, not what it holds.
        /// </summary>
        private static bool SaveFile(string name) => File.Exists(Path.Combine(Application.persistentDataPath, name));

        /// <summary>From the level start: key, locked door, fall into the cubic matrix room, intro played.</summary>
        private static void ToCubicMatrix(bool trueMatrix = true)
        {
            // Sets the trigger's private flag before the walk, so a false value sends the player
            // into the fake matrix instead.
            Engine.SetField(Game.Find("CubicMatrixEntry").GetComponent<CubicMatrixRoomTrigger>(), "isTrueCubicMatrix", trueMatrix);
            // Right for 3 s, pause 4 s, right for 6 s, then 4 s for the intro; J14 stops this
            // route after 2 s to catch the moment of entry.
            Game.Play("axis Horizontal 1", "wait 3", "axis Horizontal 0", "wait 4", "axis Horizontal 1", "wait 6", "axis Horizontal 0", "wait 4");
        }

        private static void ToCheckpoint()
        {
            // Up for 1 s, then right for 1 s; the final 5 s let the CheckpointRoom scene finish
            // loading.
            Game.Play("axis Vertical 1", "wait 1", "axis Vertical 0", "wait 4", "axis Horizontal 1", "wait 1", "axis Horizontal 0", "wait 5");
        }

        private static void Ask(PuzzleType type)
        {
            // Puzzles is indexed from 0 and levels from 1, so on level 1 this changes Puzzles[0].
            Game.Data.Puzzles[Game.Data.GetCurLevel() - 1].Type = type;
            // Calls ShowSecondQuestion directly instead of pressing the standard answer button,
            // then waits 5 s for the question text and its answer widgets.
            Game.Play("call CubicMatrix ShowSecondQuestion", "wait 5");
        }

        private static void Answer(string text)
        {
            // Takes whichever input field FindObjectOfType returns first, so only one riddle field
            // may be present.
            TMP_InputField field = Object.FindObjectOfType<TMP_InputField>();
            field.text = text;
            // Calls CheckAnswer directly, without a submit from the UI, then advances one frame
            // before the caller asserts.
            Object.FindObjectOfType<RiddleQuestion>().CheckAnswer(field);
            Engine.Step();
        }

        /// <summary>The 1-based button showing the puzzle's symbol, as the player sees it.</summary>
        private static int ButtonOf(string buttons, int symbol)
        {
            // Counts every Image under the object, inactive ones and the object's own Image
            // included, in hierarchy order. FindIndex returns -1 when no sprite is named "Symbol
            // n", so the result is then 0. For example, if the third Image shows "Symbol 2",
            // ButtonOf(…, 2) returns 3.
            return Obj(buttons).GetComponentsInChildren<Image>(true).ToList().FindIndex(i => i.sprite != null && i.sprite.name == "Symbol " + symbol) + 1;
        }

        private static void AssertDiedBy(string killer)
        {
            // Checked at once, before the 5 s wait in which the death plays out and the level
            // reloads.
            Assert.True(Player.Dead);
            Assert.Equal(killer, Game.Data.Stage_LastKilledBy);
            Game.Play("wait 5");
            // After any of these deaths the player is back in Level 1 with exactly 1 health.
            Assert.Equal(("Level 1", 1), (Scene, Game.Data.PlayerHealth));
        }

        private static int[] BestScores()
        {
            // Lets pending leaderboard posts settle before the cached entries are cleared.
            Game.Play("wait 0.2");
            // Nulls all three cached arrays so that the reads below can only see entries fetched
            // after this point. Any board left unfilled makes e[0] throw.
            Leaderboard.AdventureLeaderboardEntries = Leaderboard.HardCoreLeaderboardEntries = Leaderboard.TimeForLifeLeaderboardEntries = null;
            Game.Play("wait 0.2");
            // Returns the top score of each board, in the order Adventure, HardCore, TimeForLife.
            return new[] { Leaderboard.AdventureLeaderboardEntries, Leaderboard.HardCoreLeaderboardEntries, Leaderboard.TimeForLifeLeaderboardEntries }
                .Select(e => e[0].m_nScore).ToArray();
        }

        /// <summary>A falling-ground trap in the level, listed for reset; its trigger is off, its tile broken.</summary>
        private static void AddTrap()
        {
            // Builds FallingGround > TrapPath > Tile, with both triggers as children of the trap.
            FallingGround trap = new GameObject("FallingGround").AddComponent<FallingGround>();
            GameObject path = new GameObject("TrapPath");
            GameObject tile = new GameObject("Tile");
            path.transform.SetParent(trap.transform, false);
            tile.transform.SetParent(path.transform, false);
            // The tile is moved away, its break flag set and its collider left enabled, which is
            // the opposite of each value J14 checks after the reset.
            tile.transform.position = new Vector3(0, -10, 0);
            tile.AddComponent<Animator>().SetBool("break", true);
            tile.AddComponent<BoxCollider2D>();
            List<Trigger> triggers = new[] { "TrapTrigger", "TrapTrigger2" }.Select(n => new GameObject(n).AddComponent<Trigger>()).ToList();
            triggers.ForEach(t => t.transform.SetParent(trap.transform, false));
            // "TrapTrigger" starts inactive and "TrapTrigger2" active; the reset must switch the
            // first one back on.
            triggers[0].gameObject.SetActive(false);
            Engine.SetField(trap, "m_Path", path);
            Engine.SetField(trap, "m_Triggers", triggers);
            // Private fields are set by name; an empty waypoint list lets the trap have no
            // movement path.
            Engine.SetField(trap, "waypoints", new List<Transform>());
            // Replaces LevelManager's list, so this trap is the only one it resets.
            Engine.SetField(Object.FindObjectOfType<LevelManager>(), "m_ConductionTrapList", new List<FallingGround> { trap });
        }

        [Fact]
        public void J14_EnterAndLeaveTheRooms()
        {
            Game.EnterLevel();
            // The level loaded on the way back holds a falling-ground trap for LevelManager to reset.
            Engine.AddScene("Level 1", () => { Scenes.Level(); AddTrap(); });

            // The ToCubicMatrix route cut to 2 s on the last stretch: the room flag, the recorded
            // position (20, 0), the portal animation and savedata00.dat must all be in place
            // before the scene changes.
            Game.Play("axis Horizontal 1", "wait 3", "axis Horizontal 0", "wait 4", "axis Horizontal 1", "wait 2", "axis Horizontal 0");
            Assert.True(Game.Manager.inCubicMatrixRoom);
            Assert.True(new Vector2(20, 0) == Game.Data.LastPlayerPosition);
            Assert.True(Player.GetComponent<Animator>().GetBool("EnterPortal"));
            Assert.True(SaveFile("savedata00.dat"));
            Game.Play("wait 4");
            Assert.Equal("CubicMatrix", Scene);

            // Walking left for 1.5 s leaves the room; 7 s covers the fade and the reload of Level
            // 1.
            Game.Play("axis Horizontal -1", "wait 1.5", "axis Horizontal 0", "wait 7");
            Assert.Equal("Level 1", Scene);
            Assert.False(Game.Manager.inCubicMatrixRoom);
            // Unity's Vector2 == compares within a small tolerance; the position string is the
            // failure message.
            Assert.True(new Vector2(20, 0) == (Vector2)Player.transform.position, Player.transform.position.ToString());
            // The door opened on the way in stays gone after the level reloads.
            Assert.False(On("Door"));
            Assert.True(On("TrapTrigger"));
            // These three checks show that LevelManager reset the trap added by AddTrap on the way
            // back.
            Assert.False(Obj("Tile").GetComponent<Collider2D>().enabled);
            Assert.False(Obj("Tile").GetComponent<Animator>().GetBool("break"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BackToTheMazeButtons_ReturnThePlayerToTheRespawnPoint()
        {
            Game.EnterLevel();
            ToCheckpoint();
            // The checkpoint room returns the player to (0, 2) and the cubic matrix to the
            // recorded (20, 0).
            Game.Play("call Checkpoint GoBackToMaze", "wait 5");
            Assert.Equal("Level 1", Scene);
            Assert.True(new Vector2(0, 2) == (Vector2)Player.transform.position, Player.transform.position.ToString());

            // Enters the level again so the second route starts from the level start.
            Game.EnterLevel();
            ToCubicMatrix();
            Game.Play("call CubicMatrix GoBackToMaze", "wait 5");
            Assert.Equal("Level 1", Scene);
            Assert.True(new Vector2(20, 0) == (Vector2)Player.transform.position, Player.transform.position.ToString());
        }

        [Fact]
        public void J15_CubicMatrixPuzzles()
        {
            Game.EnterLevel();
            ToCubicMatrix();
            Assert.Equal("What do you seek?", Matrix.CubicMatrixText.text);
            Assert.True(On("StandartAnswers"));

            Ask(PuzzleType.Question);
            // Level 1 asks Puzzles[0], and asking it adds it to PuzzlesQuestionUsed.
            PuzzleData asked = Game.Data.Puzzles[0];
            Assert.Contains(asked, Game.Data.PuzzlesQuestionUsed);
            Assert.Equal(asked.GetTextOutput(0), Matrix.CubicMatrixText.text);
            // A question puzzle shows a text field for the answer and starts the countdown.
            Assert.True(On("RiddleAnswers") && On("Timer"));

            // "key" is accepted here, and the same answer is used by the later tests.
            Answer("key");
            Assert.True(On("StageClearScreen"));
            Assert.False(On("Timer"));
            Assert.False(Player.Dead);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RiddleQuestion_IgnoresEmptyInputAndFindsTheAnswerInsideInAnyCase()
        {
            Game.EnterLevel();
            ToCubicMatrix();
            Ask(PuzzleType.Question);
            // An empty answer neither kills the player nor stops the timer.
            Answer("");
            Game.Play("wait 2");
            Assert.False(Player.Dead);
            Assert.False(On("StageClearScreen"));
            Assert.True(On("Timer"));

            // The answer is found inside a longer sentence whatever its case.
            Answer("It is a KEY, surely");
            Assert.True(On("StageClearScreen"));
        }

        [Fact]
        public void Puzzles_WrongAnswerTimeOutAndFakeMatrixKill()
        {
            Game.EnterLevel();
            ToCubicMatrix();
            Ask(PuzzleType.Question);
            // A wrong answer kills at once with the killer "RiddleWrongAnswer".
            Answer("door");
            AssertDiedBy("RiddleWrongAnswer");

            Game.EnterLevel();
            ToCubicMatrix();
            Ask(PuzzleType.Question);
            // Counted after Ask's 5 s: the player is alive at 27 s and dead by 30 s, so the
            // countdown ends in between.
            Game.Play("wait 27");
            Assert.False(Player.Dead);
            Game.Play("wait 3");
            AssertDiedBy("TimeBomb");

            Game.EnterLevel();
            // A fake matrix first accepts the right answer, shows its own screen, and kills
            // between 2.9 s and 3.1 s later.
            ToCubicMatrix(false);
            Ask(PuzzleType.Question);
            Answer("key");
            Assert.False(On("StageClearScreen"));
            Assert.True(On("FakeCubicMatrixUI"));
            Assert.Equal("A fake matrix!", Obj("Title").GetComponent<TextMeshProUGUI>().text);
            Game.Play("wait 2.9");
            Assert.False(Player.Dead);
            Game.Play("wait 0.2");
            AssertDiedBy("FakeRiddleAnswer");

            Game.EnterLevel();
            ToCubicMatrix();
            // The math puzzle is started by switching its answers object on directly, without Ask.
            Obj("MathAnswers").SetActive(true);
            Game.Play("wait 2", "call MathQuestion IncorrectAnswer");
            AssertDiedBy("MathRiddle");
        }

        [Fact]
        public void MathQuestion_AsksFromTheTimerAndTheFirstAnswerLoadsTheNextLevel()
        {
            Game.EnterLevel();
            ToCubicMatrix();
            // Set before MathAnswers is activated, because the question is built from the timer:
            // 12.4 / 2 - 2 = 4.2.
            Game.Manager.Timer = 12.4f;
            Obj("MathAnswers").SetActive(true);
            Game.Play("wait 3");
            Assert.Equal("12.4 / 2 - 2 = ?", Matrix.CubicMatrixText.text);
            // The right value 4.2 is on Answer1, and the other two labels hold different values.
            Assert.Equal(new[] { "4.2", "2.1", "0.1" }, new[] { "Answer1", "Answer2", "Answer3" }.Select(a => Obj(a).GetComponentsInChildren<TextMeshProUGUI>()[0].text));
            Assert.True(On("MathButtons") && On("Timer"));

            Game.Play("call MathQuestion CorrectAnswer", "wait 5");
            // The right answer moves play to Level 2, and curLevel follows.
            Assert.Equal(("Level 2", 2), (Scene, Game.Data.curLevel));
        }

        [Fact]
        public void SymbolsQuestion_DecidesOnlyOnTheThirdDistinctPick()
        {
            Game.EnterLevel();
            ToCubicMatrix();
            // Its own buttons are handed on for selection as soon as they show.
            Game.Data.Puzzles[0].Type = PuzzleType.Symbols;
            Game.Play("call CubicMatrix ShowSecondQuestion");
            // Steps at most 500 frames; the assertion below fails if the buttons never appear.
            for (int i = 0; i < 500 && !On("SymbolsAnswers"); i++)
            {
                Engine.Step();
            }
            // Controller navigation starts on one of the symbol buttons, shown by the selected
            // object's parent.
            Assert.Same(Obj("SymbolsAnswers").transform, EventSystem.current.firstSelectedGameObject.transform.parent);
            Game.Play("wait 4");
            SymbolsQuestion question = Object.FindObjectOfType<SymbolsQuestion>();
            // order[s - 1] is the button that shows symbol s; the assertion makes sure each symbol
            // was found on a different button among 1 to 3.
            int[] order = Enumerable.Range(1, 3).Select(s => ButtonOf("SymbolButtons", s)).ToArray();
            Assert.Equal(new[] { 1, 2, 3 }, order.OrderBy(b => b));
            question.SelectSymbol(order[0]);
            // Picking the same symbol twice counts as one pick, so after the next pick only two
            // distinct symbols are chosen and nothing is decided.
            question.SelectSymbol(order[0]);
            question.SelectSymbol(order[1]);
            Game.Play("wait 0.5");
            Assert.False(On("StageClearScreen"));
            // The third distinct pick, made in symbol order, clears the stage.
            question.SelectSymbol(order[2]);
            Assert.True(On("StageClearScreen"));
            Assert.False(On("Timer"));

            Game.EnterLevel();
            ToCubicMatrix();
            Ask(PuzzleType.Symbols);
            question = Object.FindObjectOfType<SymbolsQuestion>();
            order = Enumerable.Range(1, 3).Select(s => ButtonOf("SymbolButtons", s)).ToArray();
            // Symbols 2 and 1 are picked out of order, yet the player only dies on the third pick.
            question.SelectSymbol(order[1]);
            question.SelectSymbol(order[0]);
            Game.Play("wait 0.5");
            Assert.False(Player.Dead);
            question.SelectSymbol(order[2]);
            AssertDiedBy("RiddleSymbols");
        }

        [Fact]
        public void SquareFigureQueston_OnePickDecides()
        {
            Game.EnterLevel();
            ToCubicMatrix();
            Ask(PuzzleType.Figure);
            Assert.True(On("FigureButtons") && On("RiddleTips") && On("Timer"));
            // The figure question is decided by a single pick: symbol 1 clears the stage, symbol 2
            // kills.
            Object.FindObjectOfType<SquareFigureQueston>().SelectSymbol(ButtonOf("FigureButtons", 1));
            Assert.True(On("StageClearScreen"));

            Game.EnterLevel();
            ToCubicMatrix();
            Ask(PuzzleType.Figure);
            Object.FindObjectOfType<SquareFigureQueston>().SelectSymbol(ButtonOf("FigureButtons", 2));
            AssertDiedBy("RiddleSquareFigure");

            Game.EnterLevel();
            ToCubicMatrix(false);
            Ask(PuzzleType.Figure);
            Object.FindObjectOfType<SquareFigureQueston>().SelectSymbol(ButtonOf("FigureButtons", 1));
            // In a fake matrix the right figure shows the fake screen instead, and the player dies
            // within 3.1 s.
            Assert.True(On("FakeCubicMatrixUI") && !On("StageClearScreen"));
            Assert.Equal("A fake matrix!", Obj("Title").GetComponent<TextMeshProUGUI>().text);
            Game.Play("wait 3.1");
            AssertDiedBy("FakeRiddleSquareFigure");
        }

        [Fact]
        public void RightAnswerOnTheLastLevel_PlaysTheEndingThenCongratulations()
        {
            Game.Start();
            // LoadFirstLevel starts at LastCheckpoint, so this opens Level 16.
            Game.Data.LastCheckpoint = 16;
            Game.Play("call SceneLoadManager LoadFirstLevel", "wait 4", "call UIManager HideStoryIntroUI", "wait 1");
            Assert.Equal("Level 16", Scene);
            ToCubicMatrix();
            // On this level the room holds the EndGame object.
            Assert.True(On("EndGame"));
            Ask(PuzzleType.Question);
            Answer("key");
            Game.Play("wait 3");
            // The right answer here shows no stage clear screen; the matrix plays its closing text
            // instead.
            Assert.False(On("StageClearScreen"));
            Assert.Equal("You made it.", Matrix.CubicMatrixText.text);
            // The ending runs for close to a minute before the Congratulations scene loads.
            Game.Play("wait 55");
            Assert.Equal("Congratulations", Scene);
            Assert.True(Achieved(15) && Achieved(16));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GetPuzzleQuestion_DrawsWithoutRepeatsThenRefillsThePool()
        {
            Game.Start();
            GameGlobalData d = Game.Data;
            List<PuzzleData> all = d.PuzzlesQuestion.ToList();
            // Draws once for each puzzle in the pool.
            List<PuzzleData> drawn = all.Select(_ => d.GetPuzzleQuestion()).ToList();
            // Comparing sorted lists shows that each puzzle came out exactly once, in whatever
            // order.
            Assert.Equal(all.OrderBy(p => p.name), drawn.OrderBy(p => p.name));
            Assert.Empty(d.PuzzlesQuestion);

            // Drawing from the empty pool refills it with every puzzle and removes the one drawn,
            // which is shown by the count of all.Count - 1.
            PuzzleData next = d.GetPuzzleQuestion();
            Assert.Contains(next, all);
            Assert.Equal(all.Count - 1, d.PuzzlesQuestion.Count);
            // The used list is cleared on refill and holds only the new draw.
            Assert.Equal(new[] { next }, d.PuzzlesQuestionUsed);
        }

        [Fact]
        public void J16_CheckpointRoom()
        {
            Game.EnterLevel();
            ToCheckpoint();
            Assert.Equal("CheckpointRoom", Scene);
            Assert.Equal("Shall I keep your progress?", Object.FindObjectOfType<Checkpoint>().CheckpointText.text);
            Assert.True(On("StandartAnswers"));

            // One save sets SavesMade, Stage_Saved and LastCheckpoint to 1 each.
            Game.Play("call Checkpoint SaveCheckpoint");
            Assert.Equal((1, 1, 1), (Game.Data.SavesMade, Game.Data.Stage_Saved, Game.Data.LastCheckpoint));
            Game.Play("wait 5");
            Assert.Equal("Level 1", Scene);
            // The save file exists once the level has reloaded.
            Assert.True(SaveFile("savedata00.dat"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Checkpoint_AsksItsOwnQuestionAndCountsOneSavePerLevel()
        {
            Game.EnterLevel();
            // With the matrix's standard questions emptied, the checkpoint still shows its own
            // text.
            Game.Data.Text_CubicMatrixStandartQuestions.TextArray.Clear();
            ToCheckpoint();
            Assert.Equal("Shall I keep your progress?", Object.FindObjectOfType<Checkpoint>().CheckpointText.text);
            Game.Play("call Checkpoint SaveCheckpoint", "wait 5");
            // A second save on the same level leaves SavesMade and LastCheckpoint at 1.
            ToCheckpoint();
            Game.Play("call Checkpoint SaveCheckpoint", "wait 5");
            Assert.Equal((1, 1), (Game.Data.SavesMade, Game.Data.LastCheckpoint));
            Assert.Equal("Level 1", Scene);
        }

        [Fact]
        public void J17_LevelComplete()
        {
            Game.EnterLevel();
            // Walking right for 2.6 s picks up key 1.
            Game.Play("axis Horizontal 1", "wait 2.6", "axis Horizontal 0");
            Assert.Contains(1, Game.Data.HasDoorKeys);
            // Going back left with the key reaches the exit, and Level 2 loads.
            Game.Play("axis Horizontal -1", "wait 4", "axis Horizontal 0", "wait 4");
            Assert.Equal(("Level 2", 2), (Scene, Game.Data.curLevel));
            // Keys are cleared when a level is left.
            Assert.Empty(Game.Data.HasDoorKeys);
            Assert.Equal(1, Game.Data.m_LevelsCompletedAdventure);
            // Finishing the first level unlocks achievement 0 but not achievement 1.
            Assert.True(Achieved(0));
            Assert.False(Achieved(1));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LoadNextLevel_LoadsOncePerTrigger_EndsInCongratulations_PinsBonusAt17()
        {
            Game.EnterLevel();
            // Two calls in the same frame load only one level and record only one LevelComplete
            // event.
            Singleton<SceneLoadManager>.Instance.LoadNextLevel();
            Singleton<SceneLoadManager>.Instance.LoadNextLevel();
            Game.Play("wait 5");
            Assert.Equal(("Level 2", 2), (Scene, Game.Data.curLevel));
            Assert.Single(Analytics.RecordedEvents, e => e.Key == "LevelComplete");

            // After level 16 the next level is the Congratulations scene, and curLevel stays at
            // 16.
            Game.Data.curLevel = 16;
            Game.Play("call SceneLoadManager LoadNextLevel", "wait 5");
            Assert.Equal(("Congratulations", 16), (Scene, Game.Data.curLevel));

            Game.EnterLevel();
            Game.Manager.CurGameMode = GameMode.Bonus;
            // In Bonus mode a value of 18 is brought back to 17 when the Congratulations scene
            // loads.
            Game.Data.curBonusLevel = 18;
            Game.Play("call SceneLoadManager LoadNextLevel", "wait 5");
            Assert.Equal(("Congratulations", 17), (Scene, Game.Data.curBonusLevel));
        }

        [Fact]
        public void SceneSwitch_DropsARequestMadeWhileItsScenesUnloadAndLoad()
        {
            Game.EnterLevel();
            CanvasGroup loading = Obj("LoadingCanvas").GetComponent<CanvasGroup>();
            Game.Play("call SceneLoadManager LoadLevel 2");
            // Steps until the loading screen is fully opaque, which is the point where the old
            // scene starts unloading.
            for (int i = 0; i < 500 && !Mathf.Approximately(loading.alpha, 1f); i++)
            {
                Engine.Step();
            }
            Engine.Step();
            // This second request is dropped, so Level 2 stays the only loaded scene.
            Game.Play("call SceneLoadManager LoadLevel 3", "wait 5");
            Assert.Equal(("Level 2", 2), (Scene, SceneManager.sceneCount));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SetLevelCompleted_UnlocksTheModesAchievementsWhenTheCountRisesWithSteamOn()
        {
            Game.Start();
            GameGlobalData d = Game.Data;
            // With the Steam object inactive, completing level 3 unlocks nothing.
            Game.Manager.SteamObjRef.SetActive(false);
            d.SetLevelCompleted(3);
            Game.Manager.SteamObjRef.SetActive(true);
            d.SetLevelCompleted(3);
            d.SetLevelCompleted(16);
            // Reporting level 1 after 16 does not lower the Adventure count, which stays 16.
            d.SetLevelCompleted(1);
            foreach ((GameMode mode, int level) in new[] { (GameMode.TimeForLife, 1), (GameMode.TimeForLife, 16), (GameMode.Hardcore, 1),
                (GameMode.Hardcore, 16), (GameMode.Hardcore, 17), (GameMode.Hardcore, 18), (GameMode.Realixing, 1), (GameMode.Realixing, 2), (GameMode.Realixing, 3) })
            {
                Game.Manager.CurGameMode = mode;
                d.SetLevelCompleted(level);
            }
            // The twelve indices expected out of the first 60 achievements, after all the modes
            // above.
            Assert.Equal(new[] { 15, 16, 17, 32, 33, 34, 49, 50, 51, 52, 53, 54 }, Enumerable.Range(0, 60).Where(Achieved));
            Assert.Equal((16, 16, 18, 2), (d.m_LevelsCompletedAdventure, d.m_LevelsCompletedTimeForLife, d.m_LevelsCompletedHardcore, d.m_LevelsCompletedRelaxing));
        }

        [Fact]
        public void J18_SaveAndLoad()
        {
            Game.EnterLevel(GameMode.Hardcore);
            GameGlobalData d = Game.Data;
            (d.curLevel, d.LastCheckpoint, d.PlayerHealth, d.BoostPoints, d.Deaths, d.SavesMade, d.ShowStoryIntro) = (4, 3, 0, 7, 5, 2, false);
            (d.m_LevelsCompletedHardcore, d.CubicsCollectedAchievement, d.TimePlayed, d.GameLanguage) = (3, 40, 12.5f, Languages.Portuguese);
            // Returning to the main menu from Hardcore writes both savedata01.dat and
            // savedata0.dat.
            Game.Play("wait 1", "call SceneLoadManager ReturnToMainMenu", "wait 5");
            Assert.Equal("MainMenu", Scene);
            Assert.True(SaveFile("savedata01.dat") && SaveFile("savedata0.dat"));

            // Both save containers and all fields are cleared, so only the files can bring the
            // values back.
            d.SaveData.Reset();
            d.SaveGlobalData.Reset();
            (d.curLevel, d.LastCheckpoint, d.PlayerHealth, d.BoostPoints, d.Deaths, d.SavesMade, d.ShowStoryIntro) = (1, 0, 1, 0, 0, 0, true);
            (d.m_LevelsCompletedHardcore, d.CubicsCollectedAchievement, d.TimePlayed, d.GameLanguage) = (0, 0, 0f, Languages.English);
            // Slot 1 reads the file written in Hardcore mode.
            Game.Play("call GameGlobalData LoadGame 1");
            Assert.Equal((4, 3, 0, 7, 5, 2, false), (d.curLevel, d.LastCheckpoint, d.PlayerHealth, d.BoostPoints, d.Deaths, d.SavesMade, d.ShowStoryIntro));
            Assert.Equal((3, 40, 12.5f, Languages.Portuguese), (d.m_LevelsCompletedHardcore, d.CubicsCollectedAchievement, d.TimePlayed, d.GameLanguage));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SaveFiles_StageTimeOnlyInTimeForLife_MissingSlotResetsTheGame()
        {
            Game.Start();
            GameGlobalData d = Game.Data;
            StoreDataManager store = d.StoreDataManager;
            (d.Stage_CurStageTime, d.curLevel, d.LastCheckpoint) = (42f, 5, 3);
            // In Adventure mode the stage time is not written to the save.
            store.SaveGame();
            Assert.DoesNotContain("Stage_CurStageTime", d.SaveData.floatKeyValuePairLists.keys);
            Assert.NotNull(store.LoadStatistics());
            Game.Manager.CurGameMode = GameMode.TimeForLife;
            store.SaveGame();
            d.SaveData.Reset();
            d.Stage_CurStageTime = 0f;
            // A TimeForLife save loaded in TimeForLife mode gives back the stage time of 42.
            d.LoadGame(2);
            Assert.Equal(42f, d.Stage_CurStageTime);
            Game.Manager.CurGameMode = GameMode.Adventure;
            d.Stage_CurStageTime = 0f;
            // In Adventure mode the same slot loads no stage time.
            d.LoadGame(2);
            Assert.Equal(0f, d.Stage_CurStageTime);

            Game.Manager.CurGameMode = GameMode.Hardcore;
            d.HasDoorKeys.Add(1);
            // No Hardcore save was written in this test, so loading slot 1 clears the statistics
            // and the keys. It leaves curLevel at 3 and health at 1.
            d.LoadGame(1);
            Assert.Null(store.LoadStatistics());
            Assert.Empty(d.HasDoorKeys);
            Assert.Equal((3, 1), (d.curLevel, d.PlayerHealth));
        }

        [Fact]
        public void Clear_WipesProgressForGood()
        {
            Game.Start();
            GameGlobalData d = Game.Data;
            (d.m_LevelsCompletedAdventure, d.LastCheckpoint, d.curLevel) = (4, 3, 3);
            d.StoreDataManager.SaveGame();
            // Clear deletes every file in the data folder, not just the current slot.
            Game.Play("call GameGlobalData Clear");
            Assert.Equal((0, 0, 1), (d.m_LevelsCompletedAdventure, d.LastCheckpoint, d.curLevel));
            Assert.Empty(Directory.GetFiles(Application.persistentDataPath));
            // Loading afterwards finds nothing, so the cleared values stay.
            Game.Play("call GameGlobalData LoadGame 0");
            Assert.Equal((0, 0, 1), (d.m_LevelsCompletedAdventure, d.LastCheckpoint, d.curLevel));
        }

        [Fact]
        public void J20_Leaderboards()
        {
            Game.EnterLevel(GameMode.Hardcore);
            // Posts stats once in Hardcore and once in Adventure before the menu opens its
            // leaderboard screen.
            Game.Play("call Leaderboard UpdateStats", "set GameManager CurGameMode Adventure", "call Leaderboard UpdateStats", "wait 1",
                "call SceneLoadManager ReturnToMainMenu", "wait 5");
            Assert.Equal("MainMenu", Scene);
            GameObject screen = Obj("LeaderboardScreen");
            // The second pass reopens the screen, which shows that reopening does not duplicate
            // rows.
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (string board in new[] { "HardCore", "Adventure" })
                {
                    // Each posted board shows one row made of the rank, the Steam persona name and
                    // the score 200.
                    UI_Leaderboard_ListEntry row = Assert.Single(Obj(board).GetComponentsInChildren<UI_Leaderboard_ListEntry>());
                    Assert.Equal("1. " + SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID()), row.PlayerIDText.text);
                    Assert.Equal("200", row.ScoreTxt.text);
                }
                Assert.Empty(Obj("TimeForLife").GetComponentsInChildren<UI_Leaderboard_ListEntry>());
                TextMeshProUGUI[] loading = screen.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == "LoadingText").ToArray();
                Assert.Equal("NO RECORDS YET!", Assert.Single(loading).text);
                // The "no records" text sits two levels under the TimeForLife board.
                Assert.Same(Obj("TimeForLife"), loading[0].transform.parent.parent.gameObject);

                screen.SetActive(false);
                Game.Play("wait 0.1");
                screen.SetActive(true);
                Game.Play("wait 0.5");
            }

            // Boards answer in any order, and the screen may open again before one has answered.
            Singleton<Leaderboard>.Instance.enabled = false;
            screen.SetActive(false);
            // Empties the screen's private list of rows before the screen is reopened.
            Engine.SetField(screen.GetComponent<UI_Leaderboard>(), "m_ContentTemp", new List<GameObject>());
            screen.SetActive(true);
            LeaderboardEntry_t[] best = { new LeaderboardEntry_t { m_nGlobalRank = 1, m_nScore = 300, m_steamIDUser = SteamUser.GetSteamID() } };
            Leaderboard.HardCoreLeaderboardEntries = best;
            Game.Play("wait 0.1");
            screen.SetActive(false);
            // Reopens the screen while the Adventure board still has no entries, then gives
            // entries to both boards.
            screen.SetActive(true);
            Game.Play("wait 0.1");
            Leaderboard.AdventureLeaderboardEntries = Leaderboard.HardCoreLeaderboardEntries = best;
            Game.Play("wait 0.1");
            Assert.All(new[] { "HardCore", "Adventure" }, b => Assert.Contains("300", Obj(b).GetComponentsInChildren<UI_Leaderboard_ListEntry>().Select(r => r.ScoreTxt.text)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Leaderboard_ScoresPerModeKeepsTheBestAndSkipsRelaxingAndBonus()
        {
            Game.EnterLevel();
            GameGlobalData d = Game.Data;
            Leaderboard board = Singleton<Leaderboard>.Instance;
            (d.Stage_LivesGain, d.Stage_Deaths, d.Stage_Saved) = (2, 1, 0);
            board.UpdateStats();
            d.Stage_Deaths = 9;
            board.UpdateStats();
            Game.Manager.CurGameMode = GameMode.TimeForLife;
            (d.Stage_LivesGain, d.Stage_Deaths, d.Stage_PlayerTime) = (0, 0, 30);
            board.UpdateStats();
            // Relaxing and Bonus posts change none of the three boards.
            Game.Manager.CurGameMode = GameMode.Realixing;
            board.UpdateStats();
            Game.Manager.CurGameMode = GameMode.Bonus;
            board.UpdateStats();
            // No Hardcore stats were posted, so that board reads 0.
            Assert.Equal(new[] { 225, 0, 500 }, BestScores());
        }
    }
}

/*
 * Builds every scene's content in code. Register maps scene names to builder methods, and Start
 * registers them and loads the persistent scene. Each builder creates GameObjects with the small
 * helpers at the bottom (Obj, Panel, Trigger, Text) and attaches the game's components. It then
 * fills their serialized fields by name through Set, which passes each name and value pair to
 * Engine.SetField. Persistent also creates the GameGlobalData asset with its bilingual text tables
 * and puzzles. Levels and the two rooms share the player, UI and camera builders. RoomTimer is the
 * countdown placed in the cubic matrix room, and it reports expiry to the CubicMatrixTimer on its
 * own object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using HeathenEngineering.SteamTools;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace RalbeTec.SMC.Example
{
    /// <summary>
    /// What the game's scene files would hold: one builder per scene, registered in build order.
    /// Every level is laid out the same, the player starting at (0, 0). Along +x: the maze entrance
    /// trigger (x 3), cubics (6, 8, 10), the key (13), the locked door's trigger (15 to 19; the
    /// door at 18; it opens 4 s after the player enters it with the key) and the cubic matrix room
    /// entry (22; back from the room at (20, 0)). Down: the wall trap (y -4). Up: the checkpoint
    /// room entry (y 4; back at (0, 2)). Left: the portal (x -4). In both rooms the player starts
    /// at (0, 0) and walks +x into the cubic matrix or checkpoint (x 3) to start its intro; the
    /// cubic matrix room's exit is at x -4.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Countdown length given to the cubic matrix room's RoomTimer, replacing that component's
        /// default.
        /// </summary>
        public const float RoomTimerSeconds = 30f;

        public static void Register()
        {
            // Persistent is registered first; all 18 levels share the Level builder, so they
            // differ only by scene name.
            Engine.AddScene("Persistent", Persistent);
            Engine.AddScene("MainMenu", MainMenu);
            for (int i = 1; i <= 18; i++)
                Engine.AddScene("Level " + i, Level);
            Engine.AddScene("CubicMatrix", CubicMatrixRoom);
            Engine.AddScene("CheckpointRoom", CheckpointRoom);
            // Congratulations has an empty builder, so loading it yields a scene with no objects.
            Engine.AddScene("Congratulations", () => { });
        }

        public static void Start()
        {
            // Register runs first so that "Persistent" has a builder when it is loaded.
            Register();
            Engine.LoadScene("Persistent");
        }

        static void Persistent()
        {
            // The data asset is built before the GameManager so it can be handed over right away.
            GameGlobalData data = GameData();
            GameObject analytics = Obj("AnalyticsManager");
            analytics.AddComponent<AnaliticsManager>();
            GameObject steam = Obj("SteamManager");
            steam.AddComponent<SteamManager>();

            GameManager gm = Obj("GameManager").AddComponent<GameManager>();
            gm.GameData = data;
            gm.CurGameMode = GameMode.Adventure;
            gm.AnalyticsObjRef = analytics;
            gm.SteamObjRef = steam;

            Obj("StoreDataManager").AddComponent<StoreDataManager>();

            GameObject loader = Obj("SceneLoadManager");
            GameObject loading = Panel("LoadingCanvas", loader);
            // Set takes alternating field names and values; the fader and loading canvas are
            // panels under the loader, and the loading text sits inside the loading canvas.
            Set(loader.AddComponent<SceneLoadManager>(),
                "m_FaderCanvasGroup", Panel("Fader", loader).GetComponent<CanvasGroup>(),
                "m_LoadingCanvas", loading.GetComponent<CanvasGroup>(),
                "m_LoadingText", Text("LoadingText", loading));

            GameObject input = Obj("InputManager");
            // The input manager's private curEvent field gets the EventSystem on the same object.
            Set(input.AddComponent<InputManager>(), "curEvent", input.AddComponent<EventSystem>());

            // All three mixer groups and all three snapshots belong to this one mixer.
            AudioMixer mixer = new AudioMixer("Mixer");
            AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
            audio.SFXGroup = new AudioMixerGroup("SFX", mixer);
            audio.MusicGroup = new AudioMixerGroup("Music", mixer);
            audio.TimerGroup = new AudioMixerGroup("Timer", mixer);
            audio.PausedSnapshot = new AudioMixerSnapshot("Paused", mixer);
            audio.UnpausedSnapshot = new AudioMixerSnapshot("Unpaused", mixer);
            audio.GameOverSnapshot = new AudioMixerSnapshot("GameOver", mixer);

            Leaderboard board = Obj("Leaderboard").AddComponent<Leaderboard>();
            board.AdventureData = Board("Adventure");
            board.HardCoreData = Board("HardCore");
            board.TimeForLifeData = Board("Time_For_Life");
            List<int> points = new List<int>();
            // Points per completed level are 100 times the level number: level 1 gives 100 and
            // level 18 gives 1800.
            for (int i = 1; i <= 18; i++)
                points.Add(100 * i);
            Set(board, "pointsPerLevelComplete", points);
        }

        static GameGlobalData GameData()
        {
            GameGlobalData data = ScriptableObject.CreateInstance<GameGlobalData>();
            data.name = "GameGlobalData";
            data.LastLevel = 16;
            // Two separate SaveData assets go into the data's private save fields.
            Set(data, "m_SaveData", Asset<SaveData>("SaveData"), "m_SaveGlobalData", Asset<SaveData>("SaveGlobalData"));

            // Each array lists English then Portuguese for each line, so Texts turns
            // "Text_UIEndGame" into four bilingual entries.
            var lines = new Dictionary<string, string[]>
            {
                ["Text_Loading"] = new[] { "Loading...", "Carregando..." },
                ["Text_CheckpointStandartQuestions"] = new[] { "Shall I keep your progress?", "Devo guardar seu progresso?" },
                ["Text_CheckpointStandartAnswers"] = new[] { "Back to the maze", "Voltar ao labirinto", "Save", "Salvar" },
                ["Text_CubicMatrixStandartQuestions"] = new[] { "What do you seek?", "O que voce procura?", "Pick the symbols in order.", "Escolha os simbolos em ordem." },
                ["Text_CubicMatrixStandartAnswers"] = new[] { "Back to the maze", "Voltar ao labirinto", "Open the matrix", "Abrir a matriz" },
                ["Text_UIEndGame"] = new[] { "You made it.", "Voce conseguiu.", "The maze is yours.", "O labirinto e seu.", "Almost free...", "Quase livre...", "Pull the lever!", "Puxe a alavanca!" },
                ["Text_UIFakeCubicMatrix"] = new[] { "A fake matrix!", "Uma matriz falsa!", "It was a trap.", "Era uma armadilha." },
            };
            // Each public field whose type is exactly TextData gets an asset named after the
            // field; fields missing from the table get an asset with no text entries.
            foreach (FieldInfo f in typeof(GameGlobalData).GetFields().Where(f => f.FieldType == typeof(TextData)))
                f.SetValue(data, Texts<TextData>(f.Name, lines.TryGetValue(f.Name, out string[] l) ? l : new string[0]));

            data.Puzzles = new List<PuzzleData>();
            // One question puzzle per level, with LevelNumber equal to the level index 1 to 18.
            for (int i = 1; i <= 18; i++)
                data.Puzzles.Add(Riddle("Puzzle Level " + i, i, "What opens a locked door?", "O que abre uma porta trancada?"));
            // Three spare riddles with level 0 form the question pool, and the used list starts
            // empty.
            data.PuzzlesQuestion = new List<PuzzleData>
            {
                Riddle("Riddle 1", 0, "I open doors but I am no hand. What am I?", "Abro portas mas nao sou mao. O que sou?"),
                Riddle("Riddle 2", 0, "Small, metal, and it turns in a lock. What is it?", "Pequena, de metal, gira na fechadura. O que e?"),
                Riddle("Riddle 3", 0, "What do you carry to pass a locked door?", "O que voce leva para passar uma porta trancada?"),
            };
            data.PuzzlesQuestionUsed = new List<PuzzleData>();
            return data;
        }

        static PuzzleData Riddle(string name, int level, string question, string pergunta)
        {
            // Six lines become three bilingual entries: the question, the answer "key", and the
            // input placeholder.
            PuzzleData p = Texts<PuzzleData>(name, new[] { question, pergunta, "key", "chave", "Type the answer...", "Digite a resposta..." });
            p.LevelNumber = level;
            p.Type = PuzzleType.Question;
            // Placeholder sprites named "Tip 1" to "Tip 4" and "Symbol 1" to "Symbol 3" are
            // appended to the puzzle's lists.
            for (int i = 1; i <= 4; i++)
                p.SquareFigureTipList.Add(new Sprite("Tip " + i));
            for (int i = 1; i <= 3; i++)
                p.SymbolsList.Add(new Sprite("Symbol " + i));
            return p;
        }

        static T Texts<T>(string name, string[] lines) where T : TextData
        {
            List<TextByLanguage> list = new List<TextByLanguage>();
            // Lines are taken in English/Portuguese pairs, so the array needs an even length; an
            // odd one would index past its end at the last pair.
            for (int i = 0; i < lines.Length; i += 2)
            {
                TextByLanguage t = new TextByLanguage();
                Set(t, "m_English", new TextByLanguage.Language { Text = lines[i] }, "m_Portuguese", new TextByLanguage.Language { Text = lines[i + 1] });
                list.Add(t);
            }
            T data = Asset<T>(name);
            // The built list goes into the asset's private m_TextArray field.
            Set(data, "m_TextArray", list);
            return data;
        }

        static SteamworksLeaderboardData Board(string name)
        {
            SteamworksLeaderboardData b = Asset<SteamworksLeaderboardData>(name);
            // The leaderboard name matches the asset name, for example "HardCore".
            b.leaderboardName = name;
            return b;
        }

        static void MainMenu()
        {
            Camera cam = MainCamera();
            GameObject mogul = Obj("Mogul");
            mogul.AddComponent<Animator>();
            Set(mogul.AddComponent<LookController>(), "m_MainMenuCamera", cam);

            GameObject row = new GameObject("LeaderboardRow");
            UI_Leaderboard_ListEntry entry = row.AddComponent<UI_Leaderboard_ListEntry>();
            row.AddComponent<BasicLeaderboardEntry>();
            entry.PlayerIDText = Text("Player", row);
            entry.ScoreTxt = Text("Score", row);
            // The finished row becomes a prefab; the leaderboard uses it as the template for each
            // entry line.
            Engine.MakePrefab(row);

            GameObject screen = Panel("LeaderboardScreen", null);
            var loadingTexts = new List<TextMeshProUGUI>();
            var containers = new List<GameObject>();
            var contents = new List<Transform>();
            // Each mode tab gets a visible loading text and a hidden Entries panel holding a
            // Content transform; the three lists stay parallel, so index 0 is always Adventure.
            foreach (string mode in new[] { "Adventure", "HardCore", "TimeForLife" })
            {
                GameObject tab = Obj(mode, screen);
                loadingTexts.Add(Text("LoadingText", Panel("Loading", tab), "Loading..."));
                GameObject entries = Panel("Entries", tab, false);
                containers.Add(entries);
                contents.Add(Obj("Content", entries).transform);
            }
            Set(screen.AddComponent<UI_Leaderboard>(), "m_LoadingObj", loadingTexts, "m_EntriesContainer", containers,
                "m_LeaderboardLineEntriePrefab", row, "m_EntriesListContent", contents);
        }

        public static void Level()
        {
            // The player starts at the origin; all coordinates below are world units along the
            // layout in the class summary.
            GameObject player = NewPlayer(0, 0);
            NewUI(true);
            NewCamera(player.transform);

            Trigger("MazeEntrance", null, 3, 0, 1, 4).AddComponent<MazeController>();

            GameObject cubics = Obj("Cubics");
            foreach (float x in new[] { 6f, 8f, 10f })
            {
                // Each cubic is a parent object at x with a Body child carrying the 1 by 1
                // trigger, the Cubic component and its Animator.
                GameObject body = Trigger("Body", Obj("Cubic", cubics, x, 0), x, 0, 1, 1);
                Set(body.AddComponent<Cubic>(), "m_Anim", body.AddComponent<Animator>());
            }

            GameObject keys = Obj("Keys");
            GameObject key = Trigger("Key", keys, 13, 0, 1, 1);
            key.AddComponent<AudioSource>();
            // The key's number 1 matches the locked door's number 1.
            Set(key.AddComponent<Key>(), "playSound", key.AddComponent<PlaySound>(), "audioClip", Clip("KeyPicked"), "number", 1);

            // The 4 by 4 trigger centred at x 17 spans x 15 to 19; the door child at x 18 has a
            // solid 1 by 4 collider that blocks the corridor.
            GameObject doorTrigger = Trigger("LockedDoor", null, 17, 0, 4, 4);
            GameObject lockObj = Obj("Lock", doorTrigger, 17, 0);
            GameObject door = Obj("Door", doorTrigger, 18, 0);
            door.AddComponent<BoxCollider2D>().size = new Vector2(1, 4);
            LockedDoor locked = doorTrigger.AddComponent<LockedDoor>();
            Set(locked, "m_LockAnim", lockObj.AddComponent<Animator>(), "m_DoorAnim", door.AddComponent<Animator>(), "number", 1);

            // The matrix entry sits at x 22 with its respawn at (20, 0); the checkpoint entry sits
            // at y 4 with its respawn at (0, 2).
            RoomEntry("CubicMatrixEntry", 22, 0, 1, 4, new Vector2(20, 0), RoomType.CubicMatrix);
            RoomEntry("CheckpointEntry", 0, 4, 4, 1, new Vector2(0, 2), RoomType.Checkpoint);

            // The spike wall and the trap's trigger are separate objects, both at y -4, and the
            // trap's death type is Sliced.
            Set(Trigger("WallTrap", Obj("SpikeWall", null, 0, -4), 0, -4, 4, 1).AddComponent<WallTrap>(), "m_DeathType", DeathType.Sliced);

            Trigger("Portal", null, -4, 0, 1, 1).AddComponent<Portal>();

            // The level manager gets the door list and the Cubics and Keys parents as the objects
            // to reset.
            Set(Obj("LevelManager").AddComponent<LevelManager>(),
                "m_LockedDoorList", new List<LockedDoor> { locked },
                "m_GameobjectsToResetList", new List<GameObject> { cubics, keys });
        }

        static void RoomEntry(string name, float x, float y, float w, float h, Vector2 respawn, RoomType room)
        {
            GameObject entry = Trigger(name, null, x, y, w, h);
            // One trigger component type serves both rooms; isTrueCubicMatrix is true only for the
            // matrix entry, and a Hole child at the entry's position becomes the matrix reference.
            Set(entry.AddComponent<CubicMatrixRoomTrigger>(), "m_RoomType", room, "isTrueCubicMatrix", room == RoomType.CubicMatrix,
                "m_RespawnPoint", Obj("RespawnPoint", entry, respawn.x, respawn.y).transform,
                "m_CubicMatrixRef", Obj("Hole", entry, x, y).transform);
        }

        static void CubicMatrixRoom()
        {
            NewRoom();
            // The room's exit reuses the entry trigger component with isEnterTrigger false.
            Set(Trigger("Exit", null, -4, 0, 1, 4).AddComponent<CubicMatrixRoomTrigger>(), "isEnterTrigger", false);

            GameObject room = Trigger("CubicMatrix", null, 3, 0, 2, 2);
            CubicMatrix matrix = room.AddComponent<CubicMatrix>();
            // Panels created inactive stay hidden until game code enables them; Changes lists them
            // as off until then.
            GameObject balloon = Panel("Balloon", room, false);
            matrix.CubicMatrixBaloon = balloon;
            matrix.CubicMatrixText = Text("Text", balloon);
            GameObject answers = Panel("StandartAnswers", room, false);
            GameObject back = Obj("ReturnButton", answers), open = Obj("OpenButton", answers);

            GameObject timer = Panel("Timer", room, false);
            timer.AddComponent<CubicMatrixTimer>();
            // RoomTimer shares the Timer panel with CubicMatrixTimer, so enabling the panel
            // restarts the countdown and expiry reaches the timer on the same object.
            RoomTimer countdown = timer.AddComponent<RoomTimer>();
            countdown.Seconds = RoomTimerSeconds;
            countdown.Shown = Text("Seconds", timer);
            GameObject fake = Panel("FakeCubicMatrixUI", room, false);
            // One fake-matrix screen, with its title and subtitle texts, is shared by all four
            // question types.
            TextMeshProUGUI fakeTitle = Text("Title", fake), fakeSubtitle = Text("Subtitle", fake);
            GameObject tips = Panel("RiddleTips", room, false);

            GameObject math = Panel("MathAnswers", room, false);
            GameObject mathButtons = Panel("MathButtons", math, false);
            TextMeshProUGUI[][] mathTexts = new TextMeshProUGUI[3][];
            for (int i = 0; i < 3; i++)
                mathTexts[i] = Texts2(Obj("Answer" + (i + 1), mathButtons));
            Set(Obj("MathQuestion", math).AddComponent<MathQuestion>(), "m_CubicMatrix", matrix, "m_MathAnswerButtons", mathButtons,
                "m_Timer", timer, "m_FakeMatrixCubicUI", fake, "m_FakeTitleText", fakeTitle, "m_FakeSubtitleText", fakeSubtitle,
                "m_Answer1Text", mathTexts[0], "m_Answer2Text", mathTexts[1], "m_Answer3Text", mathTexts[2]);

            GameObject symbols = Panel("SymbolsAnswers", room, false);
            Set(Obj("SymbolsQuestion", symbols).AddComponent<SymbolsQuestion>(), "m_CubicMatrix", matrix,
                "m_SymbolsAnswerButtons", Images(Panel("SymbolButtons", symbols, false), 3), "m_Timer", timer,
                "m_FakeMatrixCubicUI", fake, "m_FakeTitleText", fakeTitle, "m_FakeSubtitleText", fakeSubtitle);

            GameObject riddle = Panel("RiddleAnswers", room, false);
            GameObject field = Obj("InputField", riddle);
            field.AddComponent<TMP_InputField>();
            var map4 = new List<TextMeshProUGUI>();
            var map6 = new List<TextMeshProUGUI>();
            // Each tuple pairs a list with its piece count: Map4 gets 4 tip texts and Map6 gets 6,
            // all created inactive under the tips panel.
            foreach (var (map, count) in new[] { (map4, 4), (map6, 6) })
            {
                GameObject layout = Obj("Map" + count, tips, active: false);
                for (int i = 1; i <= count; i++)
                    map.Add(Text("Tip", Obj("Piece" + i, layout, active: false)));
            }
            Set(Obj("RiddleQuestion", riddle).AddComponent<RiddleQuestion>(), "m_CubicMatrix", matrix, "m_RiddleAnswerContainer", riddle,
                "m_RiddleTipContainer", tips, "m_Timer", timer, "m_FakeMatrixCubicUI", fake, "m_FakeTitleText", fakeTitle,
                "m_FakeSubtitleText", fakeSubtitle, "m_PlaceHolderText", Text("Placeholder", field), "m_Map4Pieces", map4, "m_Map6Pieces", map6);

            GameObject figure = Panel("SquareFigureAnswers", room, false);
            // The square figure question reuses the riddle tips container, adding six FigureTips
            // images of its own.
            Set(Obj("SquareFigureQuestion", figure).AddComponent<SquareFigureQueston>(), "m_CubicMatrix", matrix,
                "m_SymbolsAnswerButtons", Images(Panel("FigureButtons", figure, false), 3), "m_Timer", timer,
                "m_RiddleTipContainer", tips, "m_Riddletip_pieces", Images(Obj("FigureTips", tips), 6),
                "m_FakeMatrixCubicUI", fake, "m_FakeTitleText", fakeTitle, "m_FakeSubtitleText", fakeSubtitle);

            // Only the 2 s intro timeline has a callback, calling ShowFirstQuestion when it stops;
            // the 15 s and 16 s timelines have none.
            Set(matrix, "m_ReturnText", Texts2(back), "m_OpenCubicMatrixText", Texts2(open), "m_StandartAnswerContainer", answers,
                "m_EndGameContainer", Panel("EndGame", room, false), "m_MathAnswerContainer", math,
                "m_SymbolsAnswerContainer", symbols, "m_RiddleAnswerContainer", riddle, "m_SquareFigureAnswerContainer", figure,
                "m_TimelineIntro", Timeline("TimelineIntro", room, 2f, matrix.ShowFirstQuestion),
                "m_TimelineGrowingArms", Timeline("TimelineGrowingArms", room, 15f, null),
                "m_TimelinePullLever", Timeline("TimelinePullLever", room, 16f, null));
        }

        static void CheckpointRoom()
        {
            NewRoom();
            GameObject room = Trigger("Checkpoint", null, 3, 0, 2, 2);
            Checkpoint checkpoint = room.AddComponent<Checkpoint>();
            GameObject balloon = Panel("Balloon", room, false);
            checkpoint.checkpointBaloon = balloon;
            checkpoint.CheckpointText = Text("Text", balloon);
            GameObject answers = Panel("StandartAnswers", room, false);
            // The checkpoint is wired like the matrix: a return button and a save button, each
            // with text and shadow, and a 2 s intro that calls ShowFirstQuestion.
            Set(checkpoint, "m_ReturnText", Texts2(Obj("ReturnButton", answers)), "m_SaveProgressText", Texts2(Obj("SaveButton", answers)),
                "m_StandartAnswerContainer", answers, "m_TimelineIntro", Timeline("TimelineIntro", room, 2f, checkpoint.ShowFirstQuestion));
        }

        static void NewRoom()
        {
            GameObject player = NewPlayer(0, 0);
            NewUI(false);
            NewCamera(player.transform);
            // In rooms the MazeController is a plain object, unlike levels where it sits on the
            // entrance trigger.
            Obj("MazeController").AddComponent<MazeController>();
        }

        static GameObject NewPlayer(float x, float y)
        {
            GameObject go = Obj("Player", null, x, y);
            go.tag = "Player";
            go.AddComponent<Rigidbody2D>();
            // A radius of 0.5 makes the player one unit wide, the same width as the cubic and key
            // triggers.
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            go.AddComponent<Animator>();
            go.AddComponent<AudioSource>();
            go.AddComponent<PlaySound>();
            // The joystick canvas is created inactive; its three joysticks are children of it.
            GameObject sticks = Obj("JoystickCanvas", go, x, y, false);
            Player player = go.AddComponent<Player>();
            player.JoystickMobileCanvas = sticks;
            player.Body = Obj("Body", go, x, y).AddComponent<Renderer>();
            player.leftJoystick = Obj("LeftJoystick", sticks).AddComponent<Joystick>();
            player.rightJoystick = Obj("RightJoystick", sticks).AddComponent<Joystick>();
            player.FixedJoystick = Obj("FixedJoystick", sticks).AddComponent<Joystick>();
            Set(player, "audioTicTac", Obj("TicTac", go, x, y).AddComponent<AudioSource>(),
                "audioClips", new List<AudioClip> { Clip("BoostCharged"), Clip("BoostUsed") });
            return go;
        }

        static void NewUI(bool level)
        {
            GameObject ui = Obj("UI");
            UIManager manager = ui.AddComponent<UIManager>();
            UI_PauseMenu pause = Panel("PauseScreen", ui, false).AddComponent<UI_PauseMenu>();
            pause.ControlsHUD = Panel("ControlsPanel", pause.gameObject, false);
            // Level and room UIs both get pause, game over and stage clear screens; only levels
            // add the story intro and HUD, so in rooms those fields stay unset and Changes skips
            // them.
            Set(manager, "m_PauseUI", pause, "m_GameOverUI", Panel("GameOverScreen", ui, false), "m_StageClearUI", Panel("StageClearScreen", ui, false));
            if (level)
            {
                Set(manager, "m_StoryIntroUI", Panel("StoryIntroScreen", ui, false));
                // m_HUD is public, so it is assigned directly rather than through Set.
                manager.m_HUD = Panel("HUD", ui, false).AddComponent<UI_HUD>();
            }
        }

        static void NewCamera(Transform player)
        {
            // The brain on the main camera is what lets the virtual cameras below drive it.
            MainCamera().gameObject.AddComponent<CinemachineBrain>();
            GameObject go = Obj("CameraController");
            // Zoomed in (8) unless the automatic zoom raises the zoom-out camera (10) while standing.
            CinemachineVirtualCamera zoomIn = Obj("CM ZoomIn", go).AddComponent<CinemachineVirtualCamera>();
            zoomIn.m_Lens.OrthographicSize = 8f;
            zoomIn.Follow = player;
            CinemachineVirtualCamera zoomOut = Obj("CM ZoomOut", go).AddComponent<CinemachineVirtualCamera>();
            zoomOut.m_Lens.OrthographicSize = 10f;
            zoomOut.Priority = 9;
            zoomOut.Follow = player;
            CinemachineVirtualCamera cubicMatrix = Obj("CM CubicMatrix", go).AddComponent<CinemachineVirtualCamera>();
            // The cubic matrix virtual camera starts disabled, so only the two zoom cameras
            // compete at first.
            cubicMatrix.enabled = false;
            Set(go.AddComponent<CameraController>(),
                "m_ZoomIn", zoomIn, "m_ZoomOut", zoomOut, "m_CubicMatrixCam", cubicMatrix,
                "m_AudioSource", go.AddComponent<AudioSource>(),
                "m_RelaxingMusic", Clip("RelaxingMusic"), "m_CaveMusic", Clip("CaveMusic"));
        }

        static Camera MainCamera()
        {
            GameObject go = Obj("Main Camera", null, 0, 0);
            go.tag = "MainCamera";
            Camera cam = go.AddComponent<Camera>();
            // The main camera's own size matches the zoom-in lens of 8.
            cam.orthographicSize = 8f;
            return cam;
        }

        static PlayableDirector Timeline(string name, GameObject parent, float seconds, Action whenPlayed)
        {
            PlayableDirector director = Obj(name, parent).AddComponent<PlayableDirector>();
            director.duration = seconds;
            // The callback runs on the director's stopped event, that is, when the timeline ends;
            // null leaves it without one.
            if (whenPlayed != null)
                director.stopped += _ => whenPlayed();
            return director;
        }

        static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.transform.position = new Vector3(x, y, 0);
            // Deactivation follows parenting; children of an inactive panel are themselves
            // inactive in the hierarchy.
            if (!active)
                go.SetActive(false);
            return go;
        }

        static GameObject Panel(string name, GameObject parent, bool active = true)
        {
            GameObject go = Obj(name, parent, active: active);
            // The CanvasGroup is what makes Changes report the object as a screen.
            go.AddComponent<CanvasGroup>();
            return go;
        }

        static GameObject Trigger(string name, GameObject parent, float x, float y, float w, float h)
        {
            GameObject go = Obj(name, parent, x, y);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(w, h);
            // The box is centred on the object, so a w by h trigger at (x, y) spans x ± w/2 and y
            // ± h/2.
            box.isTrigger = true;
            return go;
        }

        static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
        {
            TextMeshProUGUI t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        static TextMeshProUGUI[] Texts2(GameObject button)
        {
            // Each button gets two empty text children, "Text" and "Shadow", returned in that
            // order.
            return new[] { Text("Text", button), Text("Shadow", button) };
        }

        static List<Image> Images(GameObject parent, int count)
        {
            List<Image> images = new List<Image>();
            for (int i = 1; i <= count; i++)
                images.Add(Obj("Image", Obj("Button" + i, parent)).AddComponent<Image>());
            return images;
        }

        static AudioClip Clip(string name)
        {
            return new AudioClip(name);
        }

        static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        static T Set<T>(T target, params object[] fieldsAndValues)
        {
            // Arguments alternate as field name and value, so each name must be a string and the
            // count must be even.
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                Engine.SetField(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            return target;
        }
    }

    /// <summary>The room timer's animation: counts down while shown and calls TimeOut at the end.</summary>
    public class RoomTimer : MonoBehaviour
    {
        public float Seconds = 30f;
        public float Left;
        public TextMeshProUGUI Shown;

        void OnEnable()
        {
            // Resetting on enable restarts the full countdown every time the timer panel is shown.
            Left = Seconds;
        }

        void Update()
        {
            // Once at zero the timer does nothing more, so TimeOut fires at most once per
            // enabling.
            if (Left <= 0f)
                return;
            Left -= Time.deltaTime;
            // The display rounds up and clamps at zero: 29.2 s left shows "30", 0.4 shows "1", and
            // an overshoot to -0.1 shows "0".
            Shown.text = Mathf.CeilToInt(Mathf.Max(Left, 0f)).ToString();
            if (Left <= 0f)
                GetComponent<CubicMatrixTimer>().TimeOut();
        }
    }
}

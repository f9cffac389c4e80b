/*
 * Drives the start-up sequence, the main menu, the in-game screens, audio, input devices and
 * analytics, and checks what the player would see or hear. Small helpers find objects by name,
 * read the active scene, step frames until a condition holds, and read values exposed by the music
 * mixer. J1 prepares the engine by hand, with a reset, a Steam reset and a new temporary save
 * folder. The other tests begin with Game.Start or Game.EnterLevel.
 */
using System;
using System.IO;
using System.Linq;
using RalbeTec.SMC.Example;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Analytics = UnityEngine.Analytics.Analytics;

namespace RalbeTec.SMC.Tests
{
    public class StartMenuAndScreensTests
    {
        static GameObject Obj(string name)
        {
            return Commands.AllObjects().First(g => g.name == name);
        }

        static bool On(string name)
        {
            return Obj(name).activeInHierarchy;
        }

        static string Scene()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Counts each Engine.Step as 0.02 s, so 3 seconds means at most 150 steps. It stops at the
        /// first success, and the final assertion fails the test if the condition never held.
        /// </summary>
        static void Until(Func<bool> done, float seconds)
        {
            for (float t = 0f; !done() && t < seconds; t += 0.02f)
            {
                Engine.Step();
            }
            Assert.True(done());
        }

        static float Mixer(string name)
        {
            // The bool returned by GetFloat is ignored, so a missing parameter is not reported.
            Singleton<AudioManager>.Instance.MusicGroup.audioMixer.GetFloat(name, out float value);
            return value;
        }

        [Fact]
        public void J1_StartTheGame()
        {
            Engine.Reset();
            SteamAPI.Reset();
            // A new temporary folder gives each run an empty save location.
            Application.persistentDataPath = Directory.CreateTempSubdirectory("smc-tests").FullName;
            Scenes.Start();
            Game.Data.GameLanguage = Languages.Portuguese;
            CanvasGroup fader = Obj("Fader").GetComponent<CanvasGroup>();
            // Forced to 0 so the first step can be seen setting the fader to fully opaque.
            fader.alpha = 0f;

            Engine.Step();
            Assert.Equal(1f, fader.alpha);
            Assert.Equal(0f, Obj("LoadingCanvas").GetComponent<CanvasGroup>().alpha);
            // The loading text is already in Portuguese, the language set before the first step.
            Assert.Equal("Carregando...", Obj("LoadingText").GetComponent<TextMeshProUGUI>().text);

            Engine.Run(Commands.StartupSeconds);
            Assert.Equal("MainMenu", Scene());
            Assert.NotNull(Game.Find("Mogul"));
            Assert.Equal(0f, fader.alpha);
            // Once start-up ends, the fader is clear and no longer blocks input.
            Assert.False(fader.blocksRaycasts);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void J2_MainMenu()
        {
            Game.Start();
            Animator eyes = Game.Find("Mogul").GetComponent<Animator>();
            Game.Play("axis Horizontal -1");
            // The menu character's eyes follow the stick; -1 on Horizontal sets the Horizontal
            // parameter to -1.
            Assert.Equal(-1f, eyes.GetFloat("Horizontal"));
            Assert.Equal(0f, eyes.GetFloat("Vertical"));

            // With the stick released, the eyes follow the mouse; at the top centre they look
            // straight up, checked to 3 decimals.
            Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height, 0f));
            Game.Play("axis Horizontal 0");
            Assert.Equal(0f, eyes.GetFloat("Horizontal"), 3);
            Assert.Equal(1f, eyes.GetFloat("Vertical"), 3);

            Game.Data.LastCheckpoint = 3;
            Game.Play("call SceneLoadManager LoadFirstLevel", "wait 4");
            // LoadFirstLevel opens the level at LastCheckpoint, here level 3.
            Assert.Equal("Level 3", Scene());
            Assert.Equal(3, Game.Data.GetCurLevel());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MainMenu_LoadsLevelAndSavedSlotAndClearWipesProgress()
        {
            Game.Start();
            GameGlobalData data = Game.Data;
            data.curLevel = 5;
            data.LastCheckpoint = 4;
            data.PlayerHealth = 7;
            data.m_LevelsCompletedAdventure = 4;
            data.GameLanguage = Languages.Portuguese;
            Game.Play("call StoreDataManager SaveGame");
            data.curLevel = 1;
            data.LastCheckpoint = 0;
            data.PlayerHealth = 2;
            data.m_LevelsCompletedAdventure = 0;
            data.GameLanguage = Languages.English;

            // Slot 0 restores the five values saved above.
            Game.Play("call GameGlobalData LoadGame 0");
            Assert.Equal(new object[] { 5, 4, 7, 4, Languages.Portuguese },
                new object[] { data.curLevel, data.LastCheckpoint, data.PlayerHealth, data.m_LevelsCompletedAdventure, data.GameLanguage });

            Game.Play("call GameGlobalData Clear");
            // After Clear the fields hold the values they had before the load, and the data folder
            // is empty.
            Assert.Equal(new object[] { 1, 0, 2, 0, Languages.English },
                new object[] { data.curLevel, data.LastCheckpoint, data.PlayerHealth, data.m_LevelsCompletedAdventure, data.GameLanguage });
            Assert.Empty(Directory.GetFiles(Application.persistentDataPath));

            Game.Play("call SceneLoadManager LoadLevel 5", "wait 4");
            Assert.Equal("Level 5", Scene());
            // With progress cleared, LoadFirstLevel starts again at Level 1.
            Game.Play("call SceneLoadManager ReturnToMainMenu", "wait 4", "call SceneLoadManager LoadFirstLevel", "wait 4");
            Assert.Equal("Level 1", Scene());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void J19_Screens()
        {
            Game.Start();
            Game.Play("call SceneLoadManager LoadFirstLevel", "wait 4");
            Assert.True(On("StoryIntroScreen"));
            Assert.False(On("HUD"));

            // Dismissing the story intro and moving for 0.6 s brings up the HUD.
            Game.Play("call UIManager HideStoryIntroUI", "wait 1", "axis Horizontal 1", "wait 0.6", "axis Horizontal 0");
            Assert.False(On("StoryIntroScreen"));
            Assert.True(On("HUD"));

            Game.Play("call UIManager ShowPauseUI");
            Assert.True(On("PauseScreen"));
            Assert.False(On("HUD"));
            Assert.Equal(GameState.Pause, Game.Manager.CurGameState);
            // Pausing stops game time completely.
            Assert.Equal(0f, Time.timeScale);

            Game.Play("call UIManager HidePauseUI");
            Assert.False(On("PauseScreen"));
            Assert.True(On("HUD"));
            Assert.Equal(1f, Time.timeScale);

            Game.Data.PlayerHealth = 0;
            // With 0 health this death leads to the game over screen instead of a respawn.
            Singleton<Player>.Instance.Die(DeathType.Sliced, "SpikeWall", 1f);
            Game.Play("wait 1.5");
            Assert.True(On("GameOverScreen"));
            Assert.False(On("HUD"));
            Assert.Equal(GameState.GameOver, Game.Manager.CurGameState);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Pause_ReturnToMainMenuSavesAndLeavesTheLevelClean()
        {
            Game.EnterLevel();
            Game.Data.HasDoorKeys.Add(1);
            Game.Data.Stage_CubicsCollected = 2;
            Game.Manager.inCubicMatrixRoom = true;

            Game.Play("call UIManager ShowPauseUI", "call SceneLoadManager ReturnToMainMenu", "wait 5");
            Assert.Equal("MainMenu", Scene());
            // Leaving from the pause screen resets the time scale to 1.
            Assert.Equal(1f, Time.timeScale);
            // Keys, collected cubics and the matrix room flag are cleared, and the Adventure slot
            // is saved.
            Assert.Empty(Game.Data.HasDoorKeys);
            Assert.Equal(0, Game.Data.Stage_CubicsCollected);
            Assert.False(Game.Manager.inCubicMatrixRoom);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savedata00.dat")));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FloatToTime_ReadsSecondsMinutesAndHours()
        {
            Game.EnterLevel();
            UIManager ui = Singleton<UIManager>.Instance;
            // Under a minute only whole seconds are shown, so 42.7 becomes "42s".
            Assert.Equal("42s", ui.FloatToTime(42.7f));
            Assert.Equal("01:05", ui.FloatToTime(65f));
            // From exactly 3600 s on, hours are shown: 3605 becomes "01:00:05".
            Assert.Equal("01:00:05", ui.FloatToTime(3605f));
            Assert.Equal("01:00:00", ui.FloatToTime(3600f));
        }

        [Fact]
        public void J21_Sound()
        {
            Game.EnterLevel(GameMode.TimeForLife);
            AudioSource music = Game.Find("CameraController").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal("CaveMusic", music.clip.name);

            Game.Play("axis Horizontal 1", "wait 0.6", "axis Horizontal 0");
            // After 0.6 s of movement in TimeForLife, the timerPitch value is 0.9.
            Assert.Equal(0.9f, Mixer("timerPitch"));

            AudioManager audio = Singleton<AudioManager>.Instance;
            AudioMixer mixer = audio.MusicGroup.audioMixer;
            Game.Play("call AudioManager SetPauseSnapshot true");
            // Each call switches the music mixer to the matching snapshot.
            Assert.Same(audio.PausedSnapshot, mixer.currentSnapshot);
            Game.Play("call AudioManager SetPauseSnapshot false");
            Assert.Same(audio.UnpausedSnapshot, mixer.currentSnapshot);
            Game.Play("call PlaySound SetGameOverSnapshot");
            Assert.Same(audio.GameOverSnapshot, mixer.currentSnapshot);
            Assert.Empty(Engine.Errors);

            Game.EnterLevel(GameMode.Realixing);
            music = Game.Find("CameraController").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal("RelaxingMusic", music.clip.name);
        }

        [Fact]
        public void AudioManager_VolumesInDecibelsClampedAndMuteToggles()
        {
            Game.Start();
            AudioManager audio = Singleton<AudioManager>.Instance;
            audio.SetMusicVolume(0.5f);
            // Volume is set in decibels: 20·log10(0.5) ≈ -6.0206.
            Assert.Equal(-6.0206f, Mixer("musicVolume"), 3);
            audio.SetSoundEffectVolume(0f);
            // Zero is set to a floor of -80 dB instead of negative infinity.
            Assert.Equal(-80f, Mixer("sfxVolume"), 3);
            audio.SetMasterVolume(100f);
            // A volume of 100 is capped at +20 dB.
            Assert.Equal(20f, Mixer("masterVolume"), 3);

            // Unmuting gives back the volume that was set, not full volume.
            audio.SetMasterVolume(0.5f);
            audio.MuteMaster();
            Assert.Equal(-80f, Mixer("masterVolume"));
            audio.MuteMaster();
            Assert.Equal(-6.0206f, Mixer("masterVolume"), 3);
        }

        [Fact]
        public void PlaySound_TrapClipsPlayOnlyNearThePlayerDuringGameplay()
        {
            Game.EnterLevel();
            PlaySound near = null, far = null, farOther = null;
            Engine.AddScene("Test", () =>
            {
                // The near saw is 3 units away and the far ones 8; only the root's tag differs
                // between the two far saws.
                near = Sound(3f, "Trap");
                far = Sound(8f, "Trap");
                farOther = Sound(8f, "Untagged");
            });
            Engine.LoadScene("Test");
            Engine.Step();
            AudioClip clip = new AudioClip("Saw");

            near.PlayClip(clip);
            far.PlayClip(clip);
            farOther.PlayClip(clip);
            Assert.True(near.sound.isPlaying);
            // A saw under a "Trap" root is silent when far from the player, while the same
            // distance with another tag still plays.
            Assert.False(far.sound.isPlaying);
            Assert.True(farOther.sound.isPlaying);

            Game.Play("call UIManager ShowPauseUI");
            far.PlayClip(clip);
            // Outside gameplay, here while paused, the distance check is skipped.
            Assert.True(far.sound.isPlaying);
        }

        static PlaySound Sound(float x, string rootTag)
        {
            // The PlaySound component sits on a child, so the tag that matters is the root's, not
            // the child's.
            GameObject root = new GameObject("Trap");
            root.tag = rootTag;
            GameObject part = new GameObject("Saw");
            part.transform.SetParent(root.transform, false);
            part.transform.position = new Vector3(x, 0f, 0f);
            part.AddComponent<AudioSource>();
            return part.AddComponent<PlaySound>();
        }

        [Fact]
        public void J22_InputDevices()
        {
            Game.EnterLevel();
            GameObject button = new GameObject("ResumeButton");
            EventSystem.current.firstSelectedGameObject = button;

            // Once a pad is present, after about 1 s the cursor is hidden and locked and the first
            // selected object gets focus.
            Input.SetJoystickNames("Pad");
            Game.Play("wait 1.1");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            Assert.Same(button, EventSystem.current.currentSelectedGameObject);

            // Removing the pad pauses the game and gives the cursor back.
            Input.SetJoystickNames();
            Game.Play("wait 1.1");
            Assert.True(On("PauseScreen"));
            Assert.Equal(GameState.Pause, Game.Manager.CurGameState);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InputManager_VibratesOnlyInGameplayOncePerCooldown()
        {
            Game.EnterLevel();
            hGamepad pad = hinput.gamepad[0];
            pad.StopVibration();
            InputManager input = Singleton<InputManager>.Instance;

            Game.Play("call UIManager ShowPauseUI");
            // Vibration is ignored while paused.
            input.Vibrate(Vector2.one, 0.5f);
            Assert.Equal(0f, pad.leftVibration);

            Game.Play("call UIManager HidePauseUI");
            input.Vibrate(new Vector2(0.8f, 0.4f), 0.5f);
            // A second request within the cooldown is ignored, so the left motor keeps 0.8.
            input.Vibrate(Vector2.one, 0.5f);
            Assert.Equal(0.8f, pad.leftVibration);

            // Roughly 10 s later the vibration has stopped and a new request is accepted.
            Game.Play("wait 10.1");
            Assert.Equal(0f, pad.leftVibration);
            input.Vibrate(Vector2.one, 0.5f);
            Assert.Equal(1f, pad.leftVibration);
        }

        [Fact]
        public void J23_Analytics()
        {
            Game.EnterLevel();
            // One cubic and one boost point short, so the first pickups along the walk make both
            // affordable.
            Game.Data.CubicsCollected = Game.Data.HealthPrice - 1;
            Game.Data.BoostPoints = Game.Data.BoostPrice - 1;
            // Moving right for 1.2 s and pressing Boost record PlayerNewLife and then
            // PlayerUsedBoost.
            Game.Play("axis Horizontal 1", "wait 1.2", "axis Horizontal 0", "press Boost", "release Boost");
            Game.Play("call SceneLoadManager LoadNextLevel", "wait 5");
            // Level 2 is saved at its checkpoint, then the walk down kills the player on a
            // SpikeWall.
            Game.Play("axis Vertical 1", "wait 0.8", "axis Vertical 0", "wait 5", "call Checkpoint SaveCheckpoint", "wait 5");
            Game.Play("axis Vertical -1", "wait 0.8", "axis Vertical 0", "wait 5");

            Assert.Equal(new[] { "PlayerNewLife", "PlayerUsedBoost", "LevelComplete", "LevelSaved", "PlayerDied" },
                Analytics.RecordedEvents.Select(e => e.Key));
            // LevelComplete reports level 1 and LevelSaved level 2.
            Assert.Equal(1, Analytics.RecordedEvents[2].Value["LevelNumber"]);
            Assert.Equal(2, Analytics.RecordedEvents[3].Value["LevelNumber"]);
            Assert.Equal("SpikeWall", Analytics.RecordedEvents[4].Value["KilledBy"]);

            // With the analytics object inactive, finishing another level records nothing.
            Game.Manager.AnalyticsObjRef.SetActive(false);
            Game.Play("call SceneLoadManager LoadNextLevel", "wait 5");
            Assert.Equal("Level 3", Scene());
            Assert.Equal(5, Analytics.RecordedEvents.Count);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void J24_TextsByLanguage()
        {
            Game.EnterLevel();
            Game.Data.GameLanguage = Languages.Portuguese;
            Game.Play("axis Horizontal 1", "wait 3", "axis Horizontal 0", "wait 4", "axis Horizontal 1");
            // Waits up to 15 s for the speech balloon, because walking into the room has no fixed
            // duration.
            Until(() => UnityEngine.Object.FindObjectOfType<CubicMatrix>()?.CubicMatrixBaloon.activeSelf == true, 15f);
            Game.Play("axis Horizontal 0");
            CubicMatrix matrix = UnityEngine.Object.FindObjectOfType<CubicMatrix>();
            TextMeshProUGUI text = matrix.CubicMatrixText;
            Assert.Equal("Voltar ao labirinto", Obj("ReturnButton").GetComponentsInChildren<TextMeshProUGUI>(true)[0].text);
            Assert.Equal("Abrir a matriz", Obj("OpenButton").GetComponentsInChildren<TextMeshProUGUI>(true)[0].text);

            Engine.Run(0.85f);
            // The text is typed out over time: nothing is shown at 0.85 s.
            Assert.Equal("", text.text);
            Engine.Run(0.25f);
            // The arguments are in reversed order: this checks that the shown text is a prefix of
            // the sentence. A length of 1 to 18 means only part of its 19 characters is shown at
            // 1.1 s.
            Assert.StartsWith(text.text, "O que voce procura?");
            Assert.InRange(text.text.Length, 1, 18);
            // The standard answer buttons appear only after the whole sentence has been typed.
            Assert.False(On("StandartAnswers"));
            Until(() => On("StandartAnswers"), 3f);
            Assert.Equal("O que voce procura?", text.text);

            Game.Play("call CubicMatrix ShowSecondQuestion", "wait 4");
            Assert.Equal(Game.Data.Puzzles[0].TextArray[0].Portuguese.Text, text.text);
            Assert.True(On("RiddleAnswers"));
            // The Portuguese answer "chave" is accepted, and the stage clear screen appears.
            Game.Play("set TMP_InputField text chave", "call RiddleQuestion CheckAnswer TMP_InputField");
            Assert.True(On("StageClearScreen"));
            Assert.Empty(Engine.Errors);
        }
    }
}

using System.IO;
using RalbeTec.SMC.Example;
using Steamworks;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalbeTec.SMC.Tests
{
    /// <summary>
    /// Starts the game as the example does: a fresh engine, Steam and save folder, then the
    /// persistent scene until the main menu is in.
    /// </summary>
    public static class Game
    {
        public static GameManager Manager { get { return Singleton<GameManager>.Instance; } }
        public static GameGlobalData Data { get { return Manager.GameData; } }

        public static void Start(GameMode mode = GameMode.Adventure)
        {
            Engine.Reset();
            SteamAPI.Reset();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("smc-tests").FullName;
            Commands.Begin();
            Manager.CurGameMode = mode;
        }

        /// <summary>
        /// Typed commands, one a line, as a player gives them to the example.
        /// </summary>
        public static void Play(params string[] lines)
        {
            foreach (string line in lines)
            {
                Commands.Execute(line);
            }
        }

        /// <summary>
        /// A new run of the mode from the main menu, standing at the start of Level 1 with the story
        /// intro closed.
        /// </summary>
        public static Player EnterLevel(GameMode mode = GameMode.Adventure)
        {
            Start(mode);
            Play("call SceneLoadManager LoadFirstLevel", "wait 4");
            if (Data.ShowStoryIntro)
            {
                Play("call UIManager HideStoryIntroUI", "wait 1");
            }
            return Singleton<Player>.Instance;
        }

        /// <summary>
        /// The live object of that name (the first one, in load order).
        /// </summary>
        public static GameObject Find(string name)
        {
            return GameObject.Find(name);
        }
    }
}

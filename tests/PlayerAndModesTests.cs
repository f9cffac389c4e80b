using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace RalbeTec.SMC.Tests
{
    public class PlayerAndModesTests
    {
        /// <summary>
        /// Offset 1.5 units straight down, used to put traps and bullets just under the player.
        /// </summary>
        static readonly Vector2 Below = new Vector2(0, -1.5f);

        [Fact]
        public void J3_MoveThePlayer()
        {
            Player p = Game.EnterLevel();
            Animator anim = p.GetComponent<Animator>();
            // Horizontal 1 held for 0.6 s must end at x = 3, so the expected walk speed is 5 units
            // a second; the 2 is the number of decimal places compared.
            Game.Play("axis Horizontal 1", "wait 0.6");
            Assert.Equal(3f, p.transform.position.x, 2);
            Assert.Equal(1f, anim.GetFloat("Horizontal"));
            Game.Play("axis Vertical -1");
            Assert.Equal(-1f, anim.GetFloat("Vertical"));

            // VerticalZoom held for 0.3 s must bring the orthographic size into 8.5 to 9.5; after
            // 0.6 s more and a release, it must read exactly 10 again.
            Game.Play("axis Vertical 0", "axis Horizontal 0", "axis VerticalZoom 1", "wait 0.3");
            Assert.InRange(Camera.main.orthographicSize, 8.5f, 9.5f);
            Game.Play("wait 0.6", "axis VerticalZoom 0");
            Assert.Equal(10f, Camera.main.orthographicSize);
            // The cast to Vector2 drops z, so only x and y of the camera must match the player.
            Assert.Equal((Vector2)p.transform.position, (Vector2)Camera.main.transform.position);

            // Held for several frames, one press still flips the automatic zoom once.
            Game.Play("axis Horizontal 1", "press AutomaticZoom", "wait 0.1", "release AutomaticZoom");
            // With automatic zoom flipped, CM ZoomOut is expected at priority 9 while Horizontal
            // is held and at 10 once the axis is back to 0.
            Assert.Equal(9, Cam("CM ZoomOut").Priority);
            Game.Play("axis Horizontal 0");
            Assert.Equal(10, Cam("CM ZoomOut").Priority);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Movement_WaitsForStoryIntroFollowsJoysticksAndClampsZoom()
        {
            Game.Start();
            // The intro is left open here, and the expected x = 0 after 0.5 s of Horizontal 1
            // means movement waits for it.
            Game.Play("call SceneLoadManager LoadFirstLevel", "wait 4", "axis Horizontal 1", "wait 0.5");
            Player p = Singleton<Player>.Instance;
            Assert.True(Game.Data.ShowStoryIntro);
            Assert.Equal(0f, p.transform.position.x);

            // Horizontal is still 1, so 0.6 s after the intro closes gives the same 3 units as in
            // J3.
            Game.Play("call UIManager HideStoryIntroUI", "wait 0.6");
            Assert.Equal(3f, p.transform.position.x, 2);

            // Horizontal is still 1 from above, so the unchanged x below means the mobile joystick
            // input takes over from the axis; 2 units up in 0.4 s is again 5 a second.
            p.EnableJoystickMobile = true;
            p.leftJoystick.SetInput(0, 1);
            // A short wait before reading the start point, so the 0.4 s measured afterwards covers
            // only joystick-driven movement.
            Game.Play("wait 0.02");
            Vector3 at = p.transform.position;
            Game.Play("wait 0.4");
            Near(at.x, p.transform.position.x);
            Near(at.y + 2f, p.transform.position.y);
            Assert.Equal(1f, p.GetComponent<Animator>().GetFloat("Vertical"));

            // 9.99 sits just under 10; after the right joystick pushes up, CM ZoomIn's lens is
            // expected at exactly 10, so the zoom stops at 10 rather than passing it.
            Camera.main.orthographicSize = 9.99f;
            p.rightJoystick.SetInput(0, 1);
            Game.Play("wait 0.02");
            Assert.Equal(10f, Cam("CM ZoomIn").m_Lens.OrthographicSize);
        }

        [Fact]
        public void J4_Shield()
        {
            Player p = Game.EnterLevel();
            // The shield is checked right after the press, with no wait in between.
            Game.Play("press Jump");
            Assert.True(p.ShieldOn);
            Assert.True(p.GetComponent<Animator>().GetBool("ShieldOn"));

            Pentagon pentagon = null;
            GameObject body = null;
            // Builds a pentagon 2 units left of the player, with a target at its body and two
            // waypoints that point at each other: Post at the body and Lair at (-6, 3), where both
            // triggers also sit.
            Scene(() =>
            {
                GameObject root = new GameObject("Pentagon");
                pentagon = root.AddComponent<Pentagon>();
                body = Obj("Body", -2, 0, root);
                body.AddComponent<CircleCollider2D>();
                Set(body.AddComponent<PentagonCollider>(), "m_pentagon", pentagon, "audioClips", Clips());
                GameObject path = Obj("Path", 0, 0, root);
                Waypoints lair = Obj("Lair", -6, 3, path).AddComponent<Waypoints>();
                Waypoints post = Obj("Post", -2, 0, path).AddComponent<Waypoints>();
                lair.way = new[] { post };
                post.way = new[] { lair };
                Set(pentagon, "m_Pentagon", body.AddComponent<Animator>(), "m_Target", Obj("Target", -2, 0, root).transform,
                    "m_Path", path, "m_DefaultBehaviour", EnemiesBehaviour.Attack, "m_CurBehaviour", EnemiesBehaviour.Attack,
                    "m_Triggers", new List<Trigger> { Obj("T1", -6, 3, root).AddComponent<Trigger>(), Obj("T2", -6, 3, root).AddComponent<Trigger>() });
            });
            // With the shield up, 0.5 s of Horizontal 1 must leave the player at the origin and
            // alive.
            Game.Play("axis Horizontal 1", "wait 0.5");

            Assert.Equal(Vector3.zero, p.transform.position);
            Assert.False(p.Dead);
            Assert.True(pentagon.AttackCoolDown);
            Assert.True(pentagon.IsGoingBackToLair);
            // The body starts at (-2, 0), exactly sqrt(16 + 9) = 5 units from the lair, so a
            // distance under 5 shows it has started back.
            Assert.True(Vector2.Distance(body.transform.position, new Vector2(-6, 3)) < 5f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Shield_HoldsWhileTimerLastsAndRefillsOnRelease()
        {
            Player p = Game.EnterLevel();
            // Held, the shield is still on at 0.9 s and off by 1.1 s.
            Game.Play("press Jump", "wait 0.9");
            Assert.True(p.ShieldOn);
            Game.Play("wait 0.2");
            Assert.False(p.ShieldOn);
            Assert.False(p.GetComponent<Animator>().GetBool("ShieldOn"));

            // After the shield runs out, movement returns at 5 units a second, so 0.2 s gives x =
            // 1.
            Game.Play("axis Horizontal 1", "wait 0.2");
            Near(1f, p.transform.position.x);

            // Releasing and pressing again raises the shield at once, so a release refills the
            // timer.
            Game.Play("release Jump", "press Jump");
            Assert.True(p.ShieldOn);
        }

        [Fact]
        public void J5_CubicsBoostAndLives()
        {
            Player p = Game.EnterLevel();
            Animator anim = p.GetComponent<Animator>();
            GameGlobalData data = Game.Data;
            int health = data.PlayerHealth;
            // Cubics start 2 short of a life and boost points 3 short of a charge; 2.2 s of
            // walking right must pick up the three cubics on the way.
            data.CubicsCollected = data.HealthPrice - 2;
            data.BoostPoints = data.BoostPrice - 3;
            Game.Play("axis Horizontal 1", "wait 2.2", "axis Horizontal 0");

            Assert.Equal(3, data.Stage_CubicsCollected);
            Assert.Null(Game.Find("Cubic"));
            // HealthPrice - 2 + 3 pays for one life and leaves 1 cubic over.
            Assert.Equal(health + 1, data.PlayerHealth);
            Assert.Equal(1, data.CubicsCollected);
            Assert.True(anim.GetBool("NewLife"));
            // BoostPrice - 3 + 3 fills the boost exactly, so each cubic is expected to add one
            // boost point.
            Assert.Equal(data.BoostPrice, data.BoostPoints);
            Assert.True(anim.GetBool("BoostCharged"));

            // Using the boost empties it; boosted, 1 s of Vertical 1 must cover 8 units against
            // the normal 5.
            Game.Play("press Boost", "release Boost");
            Assert.Equal(0, data.BoostPoints);
            Assert.True(anim.GetBool("SpeedBoost"));
            float y = p.transform.position.y;
            Game.Play("axis Vertical 1", "wait 1");
            Near(y + 8f, p.transform.position.y);

            // The 1 s above plus these 3 s make the 4 s after which the boost must be over; the 5
            // units below confirm the normal speed again.
            Game.Play("axis Vertical 0", "wait 3");
            Assert.False(anim.GetBool("SpeedBoost"));
            y = p.transform.position.y;
            Game.Play("axis Vertical -1", "wait 1");
            Near(y - 5f, p.transform.position.y);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Boost_SpentOncePerUseWhileTheButtonIsHeld()
        {
            Game.EnterLevel();
            GameGlobalData data = Game.Data;
            // Two charges with the button held: after 2 s only one is spent, so holding does not
            // spend the second at once.
            data.BoostPoints = 2 * data.BoostPrice;
            Game.Play("press Boost", "wait 2");
            Assert.Equal(data.BoostPrice, data.BoostPoints);
            Assert.Equal(1, data.Stage_BoostsUsed);

            // 4.6 s after the press the second charge is spent too, so a held button starts the
            // next boost once the first one ends.
            Game.Play("wait 2.6");
            Assert.Equal(0, data.BoostPoints);
            Assert.Equal(2, data.Stage_BoostsUsed);
        }

        [Fact]
        public void SlowBullet_SlowsBlocksShieldAndBoostAndSecondHitRestartsSixSeconds()
        {
            Player p = Game.EnterLevel();
            Animator anim = p.GetComponent<Animator>();
            // One full charge, so the unchanged points below show that Boost is blocked while
            // slowed.
            Game.Data.BoostPoints = Game.Data.BoostPrice;
            Shoot(p, BulletType.Slow);
            Assert.True(anim.GetBool("Slow"));

            // While slowed, Jump and Boost do nothing, and 1.5 s of Horizontal 1 must cover 4.5
            // units: 3 a second against the normal 5.
            Game.Play("press Jump", "press Boost", "axis Horizontal 1", "wait 1.5");
            Assert.False(p.ShieldOn);
            Assert.Equal(Game.Data.BoostPrice, Game.Data.BoostPoints);
            Near(4.5f, p.transform.position.x);

            // The second hit lands about 3 s after the first (1.5 + 1.2 s of waits plus the short
            // flights in Shoot). Slow must still be set about 6.8 s after the first hit and gone 3
            // s later, so the second hit restarted the six seconds.
            Game.Play("axis Horizontal 0", "release Jump", "release Boost", "wait 1.2");
            Shoot(p, BulletType.Slow);
            Game.Play("wait 3.5");
            Assert.True(anim.GetBool("Slow"));
            Game.Play("wait 3");
            Assert.False(anim.GetBool("Slow"));

            // A slow bullet ends a running boost, whose 4 s then do not lift the slowdown.
            Game.Data.BoostPoints = Game.Data.BoostPrice;
            Game.Play("press Boost", "release Boost");
            // The slow hit lands right after the boost starts; after the 4 s wait the boost would
            // be over, yet 1 s of walking must cover 3 to 3.1 units, the slowed speed.
            Shoot(p, BulletType.Slow);
            Game.Play("wait 4");
            float x = p.transform.position.x;
            Game.Play("axis Horizontal 1", "wait 1", "axis Horizontal 0");
            Assert.InRange(p.transform.position.x - x, 3f, 3.1f);
        }

        [Fact]
        public void J7_DeathAndGameOver()
        {
            Player p = Game.EnterLevel();
            Animator anim = p.GetComponent<Animator>();
            // 0.8 s of walking down must reach Level 1's spike wall; a sliced death takes health
            // from the starting 2 down to 1.
            Game.Play("axis Vertical -1", "wait 0.8", "axis Vertical 0");
            Assert.True(p.Dead);
            Assert.True(anim.GetBool("Death"));
            Assert.True(anim.GetBool("DeathSliced"));
            Assert.Equal(1, Game.Data.PlayerHealth);
            Assert.Equal("SpikeWall", Game.Data.Stage_LastKilledBy);

            // 4 s later Level 1 must be loaded again with a new Player singleton at the origin,
            // and health must still be 1.
            Game.Play("wait 4");
            Player again = Singleton<Player>.Instance;
            Assert.NotSame(p, again);
            Assert.False(again.Dead);
            Assert.Equal(Vector3.zero, again.transform.position);
            Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
            Assert.Equal(1, Game.Data.PlayerHealth);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GameOver_HealthStaysAtMinusOneThenScreenAndMainMenu()
        {
            Player p = Game.EnterLevel();
            // At -1 a death must leave health at -1 rather than lower it further.
            Game.Data.PlayerHealth = -1;
            Game.Play("axis Vertical -1", "wait 0.8", "axis Vertical 0");
            Assert.True(p.Dead);
            Assert.Equal(-1, Game.Data.PlayerHealth);

            // 1 s after the death the game over state and screen must be up while Level 1 is still
            // the active scene.
            Game.Play("wait 1");
            Assert.Equal(GameState.GameOver, Game.Manager.CurGameState);
            Assert.NotNull(Game.Find("GameOverScreen"));
            Assert.Equal("Level 1", SceneManager.GetActiveScene().name);

            // Returning to the main menu must set health back to 2.
            Game.Play("call SceneLoadManager GameOverReturnToMainMenu", "wait 4");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(2, Game.Data.PlayerHealth);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Die_IgnoredWhilePortalAnimationPlays()
        {
            Player p = Game.EnterLevel();
            // With the Animator in the Portal state, the same walk that kills in J7 must leave the
            // player alive and health at 2.
            p.GetComponent<Animator>().SetCurrentState("Portal", 0.5f);
            Game.Play("axis Vertical -1", "wait 0.8");
            Assert.False(p.Dead);
            Assert.False(p.GetComponent<Animator>().GetBool("Death"));
            Assert.Equal(2, Game.Data.PlayerHealth);
        }

        [Fact]
        public void Deaths_CollideTrapHolePentagonAndFireBulletKillAndFakeFloorFalls()
        {
            Player p = Game.EnterLevel();
            // Each case starts a fresh game and places a piece 1.5 units under the player, who
            // then walks down into it for 0.4 s. Place names the object after the component and
            // its parent after the first argument, and the last killer is expected to be that
            // parent's name.
            Place<CollideTrap>("Crusher", Below, false, "m_DeathType", DeathType.Fall);
            Game.Play("axis Vertical -1", "wait 0.4");
            Assert.True(p.Dead);
            Assert.True(p.GetComponent<Animator>().GetBool("DeathFall"));
            // At 5 units a second, 0.4 s would carry the player 2 units down, yet the player must
            // end exactly at (0, -1.5), the trap's own point.
            Assert.Equal((Vector3)Below, p.transform.position);
            Assert.Equal("Crusher", Game.Data.Stage_LastKilledBy);

            p = Game.EnterLevel();
            // A trigger WallTrap of the Fall type must end in the EnterPortal animation rather
            // than in DeathFall.
            Place<WallTrap>("Hole", Below, true, "m_DeathType", DeathType.Fall);
            Game.Play("axis Vertical -1", "wait 0.4");
            Assert.True(p.Dead);
            Assert.True(p.GetComponent<Animator>().GetBool("EnterPortal"));
            Assert.Equal((Vector3)Below, p.transform.position);

            Game.EnterLevel();
            FakeFloor floor = Place<FakeFloor>("Floor", Below, true);
            // The floor's m_Anim field gets its own Animator, whose Fall flag must be set once the
            // player steps on it.
            Set(floor, "m_Anim", floor.GetComponent<Animator>());
            Game.Play("axis Vertical -1", "wait 0.4");
            Assert.True(floor.GetComponent<Animator>().GetBool("Fall"));

            p = Game.EnterLevel();
            Place<PentagonCollider>("Pentagon", Below, false, "audioClips", Clips());
            Game.Play("axis Vertical -1", "wait 0.4");
            Assert.True(p.Dead);
            Assert.True(p.GetComponent<Animator>().GetBool("DeathShot"));
            Assert.Equal("Pentagon", Game.Data.Stage_LastKilledBy);

            p = Game.EnterLevel();
            // Here the last killer must be "Bullet", the bullet's own name, not its "Enemy"
            // parent, and no bullet may remain afterwards.
            Shoot(p, BulletType.Fire);
            Assert.True(p.Dead);
            Assert.Equal("Bullet", Game.Data.Stage_LastKilledBy);
            Assert.Null(Game.Find("Bullet"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void J13_GameModes()
        {
            // In TimeForLife mode, walking 0.6 s into the level must enable the bomb, set the
            // mixer pitch to 0.9 and start the timer just under 60.
            Player p = Game.EnterLevel(GameMode.TimeForLife);
            Animator anim = p.GetComponent<Animator>();
            Game.Play("axis Horizontal 1", "wait 0.6", "axis Horizontal 0");
            Assert.True(anim.GetBool("BombEnabled"));
            Assert.Equal(0.9f, Pitch());
            Assert.InRange(Game.Manager.Timer, 59.5f, 60f);

            // With 59.5 to 60 s left at the check above, 44.5 s more leaves 15 to 15.5 s with the
            // pitch still 0.9, and 0.5 s after that it must be 1.2, so the pitch changes at 15 s
            // left.
            Game.Play("wait 44.5");
            Assert.Equal(0.9f, Pitch());
            Game.Play("wait 0.5");
            Assert.Equal(1.2f, Pitch());
            Assert.False(p.Dead);

            // 15 s more uses up the timer, so the player must die by TimeBomb with DeathExplode.
            Game.Play("wait 15");
            Assert.True(p.Dead);
            Assert.Equal("TimeBomb", Game.Data.Stage_LastKilledBy);
            Assert.True(anim.GetBool("DeathExplode"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TimeForLife_AfterADeathTheBombSpeedsUpWithFifteenSecondsLeft()
        {
            Game.EnterLevel(GameMode.TimeForLife);
            // Walks into the maze, steps back for 0.35 s, then walks down into the spike wall to
            // die.
            Game.Play("axis Horizontal 1", "wait 0.6", "axis Horizontal -1", "wait 0.35", "axis Horizontal 0", "axis Vertical -1", "wait 0.8", "axis Vertical 0");
            Assert.True(Singleton<Player>.Instance.Dead);
            Game.Play("wait 4", "axis Horizontal 1", "wait 0.6", "axis Horizontal 0");
            // After the respawn and the walk back in, BaseTime must not be a whole number of
            // seconds.
            Assert.NotEqual(0f, Game.Manager.BaseTime % 1f);
            // Steps one frame at a time until the timer reaches 15.2 or less. The pitch must still
            // be 0.9 there and 1.2 after 1.3 s more (about 13.9 s left), so the speed-up at 15 s
            // holds after a death too.
            while (Game.Manager.Timer > 15.2f)
            {
                Engine.Step();
            }
            Assert.Equal(0.9f, Pitch());
            Game.Play("wait 1.3");
            Assert.Equal(1.2f, Pitch());
        }

        [Fact]
        public void TimeForLife_TimerRunsOnlyInMazeAndStageTimesFollowIt()
        {
            Game.EnterLevel(GameMode.TimeForLife);
            // Before the player walks in, the timer must sit at the level's BombTimer with no
            // player time counted.
            Game.Play("wait 1");
            Assert.Equal(Game.Data.Stage_LevelManager.BombTimer, Game.Manager.Timer);
            Assert.Equal(0, Game.Data.Stage_PlayerTime);

            // 0.6 s of walking plus 2.5 s of waiting must leave 57.1 to 57.5 s, so 2.5 to 2.9 s
            // have run. The stage time must equal the timer, and the player time must be a whole
            // 2.
            Game.Play("axis Horizontal 1", "wait 0.6", "axis Horizontal 0", "wait 2.5");
            Assert.InRange(Game.Manager.Timer, 57.1f, 57.5f);
            Assert.Equal(Game.Manager.Timer, Game.Data.Stage_CurStageTime);
            Assert.Equal(2, Game.Data.Stage_PlayerTime);
        }

        [Fact]
        public void RelaxingMode_SwitchesObjectsFixesBridgesShowsAngelWithoutHud()
        {
            Player p = Game.EnterLevel(GameMode.Realixing);
            GameObject off = null, on = null, bridge = null;
            FallingGround ground = null;
            // Builds an active Spikes object to turn off and an inactive Flowers object to turn
            // on. It also adds a bridge holding a FallingGround and three children, and a
            // LevelManager that lists all of these.
            Scene(() =>
            {
                off = new GameObject("Spikes");
                on = new GameObject("Flowers");
                on.SetActive(false);
                GameObject bridges = new GameObject("Bridges");
                bridge = Obj("Bridge", 0, 0, bridges);
                ground = Set(bridge.AddComponent<FallingGround>(), "m_Path", new GameObject("Route"));
                foreach (string name in new[] { "Planks", "Rock1", "Rock2" })
                {
                    Obj(name, 0, 0, bridge);
                }
                Set(new GameObject("RelaxLevel").AddComponent<LevelManager>(), "m_ObjetsToDesable", new List<GameObject> { off },
                    "m_ObjetsToEnable", new List<GameObject> { on }, "m_BridgesContainer", bridges);
            });
            // 0.1 s in, Relaxing mode must have swapped both objects and disabled the falling
            // ground. Only the first bridge child, Planks, may stay active.
            Game.Play("wait 0.1");
            Assert.False(off.activeSelf);
            Assert.True(on.activeSelf);
            Assert.False(ground.enabled);
            Assert.True(bridge.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(bridge.transform.GetChild(1).gameObject.activeSelf);
            Assert.False(bridge.transform.GetChild(2).gameObject.activeSelf);

            Game.Data.BoostPoints = Game.Data.BoostPrice;
            // In Relaxing mode Jump and Boost must do nothing, no HUD may exist and the camera
            // controller must play RelaxingMusic.
            Game.Play("axis Horizontal 1", "wait 0.6", "press Jump", "press Boost");
            Assert.True(p.GetComponent<Animator>().GetBool("RelaxingMode"));
            Assert.Null(Game.Find("HUD"));
            Assert.Equal("RelaxingMusic", Game.Find("CameraController").GetComponent<AudioSource>().clip.name);
            Assert.False(p.ShieldOn);
            Assert.Equal(Game.Data.BoostPrice, Game.Data.BoostPoints);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ModeStart_HealthAndPricePerModeAndNoIntroInHardcore()
        {
            // Hardcore must start with health 1, a health price of 50 and no story intro screen.
            Game.Start(GameMode.Hardcore);
            Game.Play("call SceneLoadManager LoadFirstLevel", "wait 4");
            Assert.Equal(1, Game.Data.PlayerHealth);
            Assert.Equal(50, Game.Data.HealthPrice);
            Assert.Null(Game.Find("StoryIntroScreen"));

            // Values changed before loading must be replaced by Adventure's own: health 2 and a
            // health price of 30.
            Game.Start(GameMode.Adventure);
            Game.Data.PlayerHealth = 0;
            Game.Data.HealthPrice = 50;
            Game.Play("call SceneLoadManager LoadFirstLevel", "wait 4");
            Assert.Equal(2, Game.Data.PlayerHealth);
            Assert.Equal(30, Game.Data.HealthPrice);
        }

        /// <summary>
        /// A bullet of speed 10 starts 1.5 units under the player and is sent upward; in the 0.3 s
        /// wait it can cover 3 units, enough to reach the player.
        /// </summary>
        static void Shoot(Player p, BulletType type)
        {
            BulletData data = ScriptableObject.CreateInstance<BulletData>();
            data.BulletSpeed = 10f;
            Place<Bullet>("Enemy", (Vector2)p.transform.position + Below, true, "m_BulletData", data, "m_BulletType", type).GoTo(Vector2.up);
            Game.Play("wait 0.3");
        }

        /// <summary>
        /// Builds, in a fresh test scene, one object named after T under a new parent, with a
        /// BoxCollider2D, an Animator and T, then fills T's fields. The component is caught through
        /// the closure, so the build must have run before Scene returns.
        /// </summary>
        static T Place<T>(string parent, Vector2 at, bool trigger, params object[] fields) where T : Component
        {
            T placed = null;
            Scene(() =>
            {
                GameObject go = Obj(typeof(T).Name, at.x, at.y, new GameObject(parent));
                go.AddComponent<BoxCollider2D>().isTrigger = trigger;
                go.AddComponent<Animator>();
                placed = Set(go.AddComponent<T>(), fields);
            });
            return placed;
        }

        /// <summary>
        /// Every call registers the build under the name Test and loads that scene right away.
        /// </summary>
        static void Scene(Action build)
        {
            Engine.AddScene("Test", build);
            Engine.LoadScene("Test");
        }

        /// <summary>
        /// Parents first, then sets the world position, so x and y are world coordinates.
        /// </summary>
        static GameObject Obj(string name, float x, float y, GameObject parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// fields holds name and value pairs; an odd count makes fields[i + 1] throw
        /// IndexOutOfRangeException. Returns the target, so a call can both fill fields and assign
        /// the result.
        /// </summary>
        static T Set<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
            {
                Engine.SetField(target, (string)fields[i], fields[i + 1]);
            }
            return target;
        }

        /// <summary>
        /// Gives the audioClips list that is set on each PentagonCollider built here.
        /// </summary>
        static List<AudioClip> Clips()
        {
            return new List<AudioClip> { new AudioClip("Hit"), new AudioClip("Block") };
        }

        /// <summary>
        /// Allows 0.05 either way, so Near(1, x) accepts x from 0.95 to 1.05.
        /// </summary>
        static void Near(float expected, float actual)
        {
            Assert.InRange(actual, expected - 0.05f, expected + 0.05f);
        }

        static CinemachineVirtualCamera Cam(string name)
        {
            return Game.Find(name).GetComponent<CinemachineVirtualCamera>();
        }

        /// <summary>
        /// Reads the timerPitch parameter from the mixer of AudioManager's timer group; the game
        /// mode tests compare it with 0.9 and 1.2.
        /// </summary>
        static float Pitch()
        {
            Singleton<AudioManager>.Instance.TimerGroup.audioMixer.GetFloat("timerPitch", out float pitch);
            return pitch;
        }
    }
}

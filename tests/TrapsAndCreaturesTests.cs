/*
 * Exercises the game's traps, doors and enemies in a scripted engine. Each test either enters a
 * stock level with Game.EnterLevel or calls Level, which enters a level and then loads a scene
 * whose objects the build callback creates. The test then moves the player with Teleport or
 * Game.Play input scripts and advances time with Engine.Step and Engine.Run. Assertions check
 * animator parameters, active flags and positions. Builders such as Bridge, NewPentagon and
 * Shooter attach components and fill their serialized fields by name through Add and Set, and
 * objects made inside the build callback reach the test only through captured locals, which are
 * set once Level returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using Xunit;

namespace RalbeTec.SMC.Tests
{
    /// <summary>
    /// Holds no instance state: every helper is static and every test builds its own level, so
    /// tests do not depend on each other's order.
    /// </summary>
    public class TrapsAndCreaturesTests
    {
        [Fact]
        public void J6_KeysAndLockedDoors()
        {
            // No scene is loaded here, so the Lock and Door found by name belong to the level that
            // Game.EnterLevel sets up.
            Game.EnterLevel();
            Animator lockAnim = Anim("Lock"), door = Anim("Door");
            lockAnim.SetBool("Hide", true);
            door.SetBool("Closed", true);

            // Walking right until the lock shows again picks up exactly one key, with id 1.
            Game.Play("axis Horizontal 1");
            Until(() => !lockAnim.GetBool("Hide"));
            Game.Play("axis Horizontal 0");
            Assert.Equal(new List<int> { 1 }, Game.Data.HasDoorKeys);
            // The door is still closed at 1.9 s and open by 2.1 s, and opening it spends the key.
            // Two more seconds later the door object itself is inactive.
            Engine.Run(1.9f);
            Assert.True(door.GetBool("Closed"));
            Engine.Run(0.2f);
            Assert.False(door.GetBool("Closed"));
            Assert.Empty(Game.Data.HasDoorKeys);
            Engine.Run(2f);
            Assert.False(On(door));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LockedDoor_HidesLockWithoutKeyAndSpendsOnlyFirstMatchingKey()
        {
            Game.EnterLevel();
            Animator lockAnim = Anim("Lock"), door = Anim("Door");
            door.SetBool("Closed", true);

            // With no keys, standing 3 s at x 17 leaves the door shut and its lock hidden.
            Teleport(17, 0);
            Engine.Run(3f);
            Teleport(0, 0);
            Assert.True(door.GetBool("Closed") && lockAnim.GetBool("Hide"));

            // Only the first matching key is spent: keys 2, 1, 3, 1 become 2, 3, 1, so the later
            // duplicate 1 survives.
            Game.Data.HasDoorKeys.AddRange(new[] { 2, 1, 3, 1 });
            Teleport(17, 0);
            Engine.Run(2.1f);
            Assert.False(door.GetBool("Closed"));
            Assert.Equal(new List<int> { 2, 3, 1 }, Game.Data.HasDoorKeys);
        }

        [Fact]
        public void J8_TrapMechanisms()
        {
            (FallingGround fg, Trigger[] t, Animator[] tiles) = (null, null, null);
            // The bridge has speed 0.5, tiles at x 110 to 112 and two triggers at (100, 99) and
            // (104, 99); the player starts just below the first trigger.
            Level(() => (fg, t, tiles) = Bridge(0.5f, 2));
            Teleport(100, 97);

            Game.Play("axis Vertical 1");
            Until(() => tiles[0].GetBool("break"));
            // After backing off for 0.4 s, tile 0 is breaking but its collider is still enabled,
            // tile 1 has not started, and both triggers are already switched off.
            Game.Play("axis Vertical -1", "wait 0.4", "axis Vertical 0");
            Assert.True(tiles[0].GetComponent<Collider2D>().enabled);
            Assert.False(tiles[1].GetBool("break") || On(t[0]) || On(t[1]));
            Engine.Run(0.1f);
            Assert.True(tiles[1].GetBool("break") && !tiles[2].GetBool("break"));
            // The third tile starts 5.3 s later. After 0.7 s more, every tile is reset with its
            // collider disabled and both triggers are re-armed.
            Engine.Run(5.3f);
            Assert.True(tiles[2].GetBool("break"));
            Engine.Run(0.7f);
            Assert.All(tiles, a => Assert.False(a.GetBool("break") || a.GetComponent<Collider2D>().enabled));
            Assert.True(On(t));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FallingGround_TriggerChoosesDirectionAndBlocksUntilReset()
        {
            (FallingGround fg, Trigger[] t, Animator[] tiles) = (null, null, null);
            // Speed 0.1 with three triggers. The same FallingGround is reused across rounds, so
            // each round depends on the 5.4 s reset of the previous one.
            Level(() => (fg, t, tiles) = Bridge(0.1f, 3));

            // Trigger 1 starts the fall from tile 2 and any other trigger starts it from tile 0.
            // For fired = 1, first = 2, so tiles[2] breaks and tiles[0] does not; for fired = 2,
            // first = 0.
            foreach (int fired in new[] { 1, 1, 2, 1, 0 })
            {
                fg.OnTriggerActivated(t[fired].gameObject);
                // The second activation always uses a different trigger (1 when fired is 0,
                // otherwise 0). The assertion below shows it cannot change the direction already
                // chosen.
                fg.OnTriggerActivated(t[fired == 0 ? 1 : 0].gameObject);
                Engine.Step();
                int first = fired == 1 ? 2 : 0;
                Assert.True(tiles[first].GetBool("break") && !tiles[2 - first].GetBool("break"));
                Engine.Run(5.4f);
                Assert.All(tiles, a => Assert.False(a.GetBool("break")));
            }
        }

        [Fact]
        public void ConductionTrap_BallRunsRouteOnceAndRowNeedsTwoTriggersAfterReset()
        {
            ConductionTrap ball = null, row = null;
            // The ball trap sits at x 100 and the row trap at x 110. Each route runs (x+2, 100),
            // (x+2, 102), (x+4, 102) at speed 10.
            Level(() => (ball, row) = (Conduction(100, false), Conduction(110, true)));
            GameObject b = Field<GameObject>(ball, "m_Ball");
            // The row trap's own waypoints list, read by reflection, stands for its rays.
            List<Transform> rays = Field<List<Transform>>(row, "waypoints");

            // After 0.12 s at speed 10 the ball is active and moving right along y 100 toward the
            // first waypoint.
            ball.OnTriggerActivated(null);
            Engine.Run(0.12f);
            Assert.True(On(b.transform) && b.transform.position.x > 101f && b.transform.position.y == 100f);
            Until(() => b.GetComponent<Animator>().GetBool("Destroy"));
            // Destroy is set once the ball is within 0.25 of the last waypoint (104, 102).
            Assert.True(Close(b.transform, 104, 102, 0.25f));
            // About a second later, the ball and its trap are both inactive and the ball is back
            // at its start (100, 100).
            Engine.Run(1.05f);
            Assert.False(On(b.transform) || On(ball));
            Assert.Equal(V(100, 100), b.transform.position);

            // Once the first activation has run its course, neither of the next two activations
            // lights a ray on its own. After the second, only the first ray is on.
            row.OnTriggerActivated(null);
            Engine.Run(2f);
            for (int i = 0; i < 2; i++)
            {
                Assert.DoesNotContain(rays, r => On(r));
                row.OnTriggerActivated(null);
                Engine.Step();
            }
            Assert.True(On(rays[0]) && !On(rays[1]));
        }

        [Fact]
        public void OneSideWallTrap_LoopsUntilPlayerIsFarThenTriggersRearm()
        {
            Animator wall = null;
            Trigger[] t = new Trigger[2];
            Level(() =>
            {
                // The wall's Animator and the trap share one object at (100, 100). The trap's
                // triggers sit at (100, 102) and (100, 110).
                OneSideWallTrap trap = (wall = Obj("Wall", 100, 100).AddComponent<Animator>()).gameObject.AddComponent<OneSideWallTrap>();
                List<GameObject> list = new List<GameObject> { (t[0] = Trig(100, 102, trap)).gameObject, (t[1] = Trig(100, 110, trap)).gameObject };
                Set(trap, "triggers", list, "loop", true);
                // Only the first trigger gets a DisableTrapByDistance on the wall, sharing the
                // wall's animator and the same trigger list.
                Set(t[0], "DisableByDistanceScript", Add<DisableTrapByDistance>(wall.gameObject, "anim", wall, "triggers", list));
            });

            // Stepping on the first trigger activates the wall at once. Moving to y 104 shows both
            // triggers are now off.
            Teleport(100, 102);
            Assert.True(wall.GetBool("Active"));
            Teleport(100, 104);
            Assert.False(On(t[0]) || On(t[1]));
            // With loop set, the wall is still active after 2.1 s while the player is at y 104.
            // Moving to y 108 stops it within 2 s and re-arms both triggers.
            Engine.Run(2.1f);
            Assert.True(wall.GetBool("Active"));
            Teleport(100, 108);
            Engine.Run(2f);
            Assert.False(wall.GetBool("Active"));
            Assert.True(On(t));
        }

        [Fact]
        public void TrapSwitcher_SwitchesOnTheTrapOfTheModeAndForwardsTriggers()
        {
            TrapSwitcher sw = null;
            Animator adv = null, hard = null;
            Level(() =>
            {
                (adv, hard) = (Obj("AdventureTrap", 100, 100).AddComponent<Animator>(), Obj("HardcoreTrap", 100, 100).AddComponent<Animator>());
                Array.ForEach(new[] { adv, hard }, a => a.gameObject.AddComponent<OneSideWallTrap>());
                sw = Add<TrapSwitcher>(Obj("Switcher", 100, 100), "m_AdventureTrap", adv, "m_HardcoreTrap", hard);
            });

            // In the mode the level starts in, only the adventure trap is active, and an
            // activation of the switcher reaches it.
            Assert.True(On(adv) && !On(hard));
            sw.OnTriggerActivated(null);
            Assert.True(adv.GetBool("Active"));
            // Each case is a mode and the expected active flags: Hardcore shows only the hardcore
            // trap, TimeForLife only the adventure trap, and Realixing neither.
            foreach (var (mode, advOn, hardOn) in new[] { (GameMode.Hardcore, false, true), (GameMode.TimeForLife, true, false), (GameMode.Realixing, false, false) })
            {
                Game.Manager.CurGameMode = mode;
                // Switching the object off and on again makes the switcher re-apply its choice for
                // the newly set mode.
                sw.gameObject.SetActive(false);
                sw.gameObject.SetActive(true);
                Assert.Equal((advOn, hardOn), (On(adv), On(hard)));
            }
        }

        [Fact]
        public void DoorsWallsAndGreedRune_FollowTheirTriggers()
        {
            Animator closing = null, twoSides = null, lever = null, cursed = null;
            HideOnTrigger wall = null;
            GameObject rune = null;
            Level(() =>
            {
                cursed = Obj("CursedDoor", 130, 110).AddComponent<Animator>();
                // The rune needs three cubics and fires for the Player tag, opening the cursed
                // door through an OpenDoorMechanism.
                Add<GreedRuneCurse>(rune = Box("Rune", 130, 100), "m_CubicsToApplyCurse", 3, "m_ActivateWithTag", "Player",
                    "m_ObjectToTrigger", Add<OpenDoorMechanism>(cursed.gameObject, "anim", cursed));
                for (int i = 0; i < 3; i++)
                {
                    // The cubics are children of the rune at x 132 to 134. Only the first starts
                    // inactive, so two remain to be collected.
                    Obj("CursedCubic", 132 + i, 100, rune).SetActive(i > 0);
                }
                // Row of fixtures along y 100: a closing door at x 100, a two-sided door trigger
                // at 104, a lever trigger at 108 and a solid hiding wall at 120.
                Add<ClosingDoor>((closing = Box("ClosingDoor", 100, 100).AddComponent<Animator>()).gameObject, "m_ClosingAnim", closing);
                twoSides = Obj("TwoSidesDoor", 104, 110).AddComponent<Animator>();
                Trig(104, 100, Add<ClosingDoorTwoSides>(twoSides.gameObject, "anim", twoSides, "active", true));
                lever = Obj("LeverDoor", 108, 110).AddComponent<Animator>();
                Trig(108, 100, Add<OpenDoorMechanism>(lever.gameObject, "anim", lever));
                wall = Add<HideOnTrigger>(Box("HidingWall", 120, 100, false), "m_HidePosition", Obj("HidePosition", 120, 95).transform);
                // Passing true keeps the wall's world position at (120, 100) under the parent at x
                // 10, so the later position checks stay in world space.
                wall.transform.SetParent(Obj("Walls", 10, 0).transform, true);
            });

            Teleport(100, 100);
            // Entering the closing door sets Closing. Moving on to the two-sided trigger clears it
            // and activates that door.
            Assert.True(closing.GetBool("Closing"));
            Teleport(104, 100);
            Assert.True(!closing.GetBool("Closing") && twoSides.GetBool("Activate"));
            Teleport(108, 100);
            Assert.True(lever.GetBool("Activate"));

            // Within 1.1 s the wall has collapsed to y scale 0 at its hide position. One
            // activation brings it back to full size at (120, 100).
            Engine.Run(1.1f);
            Assert.Equal((V(1, 0), V(120, 95)), (wall.transform.localScale, wall.transform.position));
            wall.OnTriggerActivated(null);
            Engine.Run(1.1f);
            Assert.Equal((V(1, 1), V(120, 100)), (wall.transform.localScale, wall.transform.position));

            // The rune fires once, when all three of its cubics are collected.
            Teleport(130, 100);
            // Leaving and stepping back on the rune does not fire it while cubics remain active.
            Teleport(140, 100);
            Teleport(130, 100);
            // With one cubic still active, 2.6 s pass without the door opening. Hiding the last
            // one opens it within 0.5 s while the player stands on the rune.
            rune.transform.GetChild(1).gameObject.SetActive(false);
            Engine.Run(2.6f);
            Assert.False(cursed.GetBool("Activate"));
            rune.transform.GetChild(2).gameObject.SetActive(false);
            Engine.Run(0.5f);
            Assert.True(cursed.GetBool("Activate"));
            // After the trigger is cleared, another leave-and-return plus 3 s does not reopen the
            // door, so the rune fires only once.
            cursed.ResetTrigger("Activate");
            Teleport(140, 100);
            Teleport(130, 100);
            Engine.Run(3f);
            Assert.False(cursed.GetBool("Activate"));
        }

        [Fact]
        public void J9_ProximityAndLight()
        {
            Animator[] seen = new Animator[3];
            CountingSight own = null;
            Level(() =>
            {
                // A mask of -1 covers every layer. With the hit-object flag set, this eye drives
                // the Hide parameter of the objects it detects.
                Add<LineOfSight>(Obj("Eye", 100, 100), "m_Mask", (LayerMask)(-1), "m_OnRangeActivateHitObject", true);
                // This eye leaves the flag off, so only its overridden hooks react, and they count
                // calls.
                own = Add<CountingSight>(Obj("OwnEye", 100, 100), "m_Mask", (LayerMask)(-1));
                // The solid wall at x 106 sits between the eyes and the third collectible at x
                // 108.
                Box("Wall", 106, 100, false);
                for (int i = 0; i < 3; i++)
                {
                    GameObject c = Box("Collectible", new[] { 102, 104, 108 }[i], 100);
                    c.tag = "Collectible";
                    seen[i] = c.AddComponent<Animator>();
                    c.AddComponent<HideOnProximity>();
                }
            });

            // After 1.1 s, the collectibles at x 102 and 104 are not hidden, while the one behind
            // the wall at 108 is.
            Engine.Run(1.1f);
            Assert.False(seen[0].GetBool("Hide") || seen[1].GetBool("Hide"));
            Assert.True(seen[2].GetBool("Hide"));
            // Moving the second collectible up to y 103 makes it hidden within 1.05 s. The first
            // one is unaffected.
            seen[1].transform.position = V(104, 103);
            Engine.Run(1.05f);
            Assert.True(!seen[0].GetBool("Hide") && seen[1].GetBool("Hide"));
            // With the flag off, its own hooks answer: two in range, then those two out and one in.
            Assert.Equal((3, 2), (own.In, own.Out));
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// LineOfSight subclass that replaces both range hooks with counters, so the test can see
        /// how often each one runs.
        /// </summary>
        class CountingSight : LineOfSight
        {
            /// <summary>
            /// The number of InRangeAction and OutOfRangeAction calls so far; nothing resets them.
            /// </summary>
            public int In, Out;
            protected override void InRangeAction() => In++;
            protected override void OutOfRangeAction() => Out++;
        }

        [Fact]
        public void Luminous_ShrinksShadowIsSteeredFollowsAndFlameRecharges()
        {
            Transform[] masks = new Transform[3];
            Luminous lum = null;
            GameObject flame = null;
            Player p = Level(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    (masks[i] = Obj("ShadowMask", 3, 0).transform).localScale = new Vector3(2f / (1 << i), 2f / (1 << i), 1);
                }
                lum = Add<Luminous>(Obj("Luminous", 3, 0), "m_ShadowMasks", masks, "m_ShadowSpeed", 5f);
                (flame = Box("Flame", 0, -2)).AddComponent<AudioSource>();
                Add<FlameLight>(flame, "m_PlaySound", flame.AddComponent<PlaySound>(), "m_Luminous", lum);
            });
            // The mouse is pinned at (960, 540), so only the HorizontalZoom axis steers the light
            // below.
            Input.SetMousePosition(new Vector3(960, 540, 0));

            // After 0.2 s of walking and 0.5 s idle, mask 0 has shrunk from 2 to just under 1 and
            // mask 2 from 0.5 to below 0.25.
            Game.Play("axis Horizontal 1", "wait 0.2", "axis Horizontal 0", "wait 0.5");
            Assert.True(masks[0].localScale.x > 0.9f && masks[0].localScale.x < 1f && masks[2].localScale.x < 0.25f);

            // Half a second of HorizontalZoom puts the light more than 1.5 right of the player.
            Game.Play("axis HorizontalZoom 1", "wait 0.5", "axis HorizontalZoom 0");
            Assert.True(lum.transform.position.x > p.transform.position.x + 1.5f);
            // After the player jumps to y 20, the light follows: within 2 s it is above y 12 and
            // within 7.5 of the player.
            Teleport(0, 20);
            Engine.Run(2f);
            Assert.True(lum.transform.position.y > 12f && Close(lum, 0, 20, 7.5f));

            // Touching the flame restores mask 0 above 1.5 at once, and the flame deactivates
            // within 0.35 s.
            Teleport(0, -2);
            Assert.True(masks[0].localScale.x > 1.5f);
            Engine.Run(0.35f);
            Assert.False(On(flame.transform));
        }

        [Fact]
        public void J10_Pentagon()
        {
            (Pentagon pent, Trigger[] t) = (null, null);
            // Asleep pentagon with its body at waypoint 0 (x 100, y 100) and triggers at (100,
            // 106) and (104, 102.5).
            Level(() => (pent, t) = NewPentagon(EnemiesBehaviour.Asleep, 0, 100));
            Animator body = Body(pent).GetComponent<Animator>();

            // Standing on the first trigger uses it up but does not start an attack.
            Teleport(100, 106);
            Engine.Run(0.5f);
            Assert.False(On(t[0]) || pent.isAttacking);
            // The second trigger starts the attack in the same step. After 0.5 s the body has
            // moved right past x 101.5 toward the player.
            Teleport(104, 102.5f);
            Assert.True(!On(t[1]) && pent.isAttacking);
            Engine.Run(0.5f);
            Assert.True(body.GetBool("isAttacking") && body.transform.position.x > 101.5f);

            // Once the player leaves, within 4 s the attack ends, both triggers are re-armed and
            // the body is within 0.5 of (100, 100).
            Teleport(0, 0);
            Engine.Run(4f);
            Assert.False(pent.isAttacking || body.GetBool("isAttacking"));
            Assert.True(On(t) && Close(body, 100, 100, 0.5f));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Pentagon_PatrolsSleepsAndAmbushesAlongWaypointsAndAttacksOnSight()
        {
            Pentagon patrol = null, asleep = null, ambush = null;
            Level(() =>
            {
                // The patroller starts at waypoint 0 on y 100. The asleep and ambush pentagons
                // start at waypoint 2 (x 108) on y 110 and y 120.
                patrol = NewPentagon(EnemiesBehaviour.Patrol, 0, 100).Item1;
                asleep = NewPentagon(EnemiesBehaviour.Asleep, 2, 110).Item1;
                ambush = NewPentagon(EnemiesBehaviour.Ambush, 2, 120).Item1;
            });
            Transform body = Body(patrol), target = Field<Transform>(patrol, "m_Target");

            // At speed 2, 3.76 s covers about 7.5 units, so the patroller has passed x 107 on its
            // way to x 108.
            Engine.Run(3.76f);
            Assert.True(body.position.x > 107f);
            // In 3.5 s more, the patroller has turned back below x 101, and the other two have
            // gone to their x 100 waypoint.
            Engine.Run(3.5f);
            Assert.True(body.position.x < 101f && Close(Body(asleep), 100, 110, 0.6f) && Close(Body(ambush), 100, 120, 0.6f));

            // The player is put 3 units from the body on the side its target lies, at y 100.4,
            // which starts an attack in that step.
            Teleport(body.position.x + Mathf.Sign(target.position.x - body.position.x) * 3f, 100.4f);
            Assert.True(patrol.isAttacking);
        }

        [Fact]
        public void Pentagon_ShieldBlockSendsItBackWithTwentySecondCooldown()
        {
            (Pentagon pent, Trigger[] t) = (null, null);
            // The player waits at (104, 102.5), and both triggers are fired directly to wake the
            // pentagon.
            Player p = Level(() => (pent, t) = NewPentagon(EnemiesBehaviour.Asleep, 0, 100));
            Teleport(104, 102.5f);
            pent.OnTriggerActivated(t[0].gameObject);
            pent.OnTriggerActivated(t[1].gameObject);

            // Jump is held as the body arrives. The block ends in cooldown instead of a kill, and
            // the attack is over.
            Until(() => Close(Body(pent), 104, 102.5f, 1.5f));
            Game.Play("press Jump");
            Until(() => pent.AttackCoolDown);
            Game.Play("release Jump");
            Assert.False(p.Dead || pent.isAttacking);
            // Five seconds on, an activation leaves the trigger active, so the pentagon is not
            // woken during cooldown.
            Engine.Run(5f);
            pent.OnTriggerActivated(t[0].gameObject);
            Assert.True(On(t[0]));
            // At 19.5 s after the block the cooldown still holds. At 20.1 s it has ended.
            Engine.Run(14.5f);
            Assert.True(pent.AttackCoolDown);
            Engine.Run(0.6f);
            Assert.False(pent.AttackCoolDown);

            // A second block right after gets its own full cooldown.
            Game.Play("press Jump");
            // Jumping into the body, half a unit away, blocks again at once.
            Teleport(Body(pent).position.x + 0.5f, Body(pent).position.y);
            Assert.True(pent.AttackCoolDown);
            Game.Play("release Jump");
            Engine.Run(1f);
            Assert.True(pent.AttackCoolDown);
        }

        [Fact]
        public void J11_AStarEnemies()
        {
            SpawnManager spawner = null;
            Player p = Level(() =>
            {
                GameObject spider = Obj("Spider", 0, 0);
                // The spider needs a Rigidbody2D, a Seeker and an Animator next to AStarCubeater.
                spider.AddComponent<Rigidbody2D>().gameObject.AddComponent<Seeker>().gameObject.AddComponent<Animator>();
                Add<AStarCubeater>(spider, "m_DefaultSpeed", 4f, "PlayerLayer", (LayerMask)1);
                // The spider becomes the prefab that the spawner instantiates. The two spawn
                // points are (100, 100) and (110, 100), and respawn takes 1 s.
                Engine.MakePrefab(spider);
                spawner = Add<SpawnManager>(Obj("Spawner", 100, 100), "m_Prefab", spider, "RespawnTime", 1f, "m_SpawnPointsContainer", Route(100, 100, 110, 100));
            });

            // One step is enough for the spawner to create its instance.
            Engine.Step();
            Transform s = spawner.ObjectInstantiated.transform;
            // It spawns at either point and walks to the other.
            float from = s.position.x, to = 210 - from;
            Animator anim = s.GetComponent<Animator>();
            anim.SetCurrentState("Vanish", 1f);
            // The spider reaches the far point within 9 s and hides 1.5 s later. A second after
            // that it is inactive and back at its spawn point, and one more second brings it back
            // active.
            Engine.Run(9f);
            Assert.True(Close(s, to, 100, 1.5f) && !anim.GetBool("hide"));
            Engine.Run(1.5f);
            Assert.True(anim.GetBool("hide"));
            Engine.Run(1f);
            Assert.True(!On(s) && s.position == V(from, 100));
            Engine.Run(1f);
            Assert.True(On(s));

            Engine.Run(3.5f);
            // With the Walk state set and the player 3 units ahead at y 100.3, a bite kills the
            // player within 0.1 s.
            anim.SetCurrentState("Walk", 0f);
            Teleport(s.position.x + Mathf.Sign(to - from) * 3f, 100.3f);
            Engine.Run(0.1f);
            Assert.True(anim.GetBool("bite") && p.Dead);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AStarPentagon_PatrolsInALoopAttacksOnSightAndBiteSendsItHome()
        {
            AStarPentagon pent = null;
            // Patrol route forms a triangle: (100, 100), (106, 100), (106, 106).
            Level(() => pent = NewAStarPentagon(EnemiesBehaviour.Patrol, Route(100, 100, 106, 100, 106, 106)).Item1);
            Transform target = Field<Transform>(pent, "target");
            Animator anim = pent.GetComponent<Animator>();
            anim.SetCurrentState("Bite", 1f);

            // Each distinct target position is recorded in order, for up to 500 steps or five
            // entries. The expected list shows the loop closing back at the first point.
            List<Vector3> visited = new List<Vector3> { target.position };
            for (int i = 0; i < 500 && visited.Count < 5; i++)
            {
                Engine.Step();
                if (visited[visited.Count - 1] != target.position)
                {
                    visited.Add(target.position);
                }
            }
            Assert.Equal(new[] { V(100, 100), V(106, 100), V(106, 106), V(100, 100), V(106, 100) }, visited);

            // The pentagon faces along -up. The player goes 3 units ahead and 0.3 to the side,
            // along (-f.y, f.x).
            Vector3 f = -pent.transform.up, at = pent.transform.position;
            Teleport(at.x + f.x * 3f - f.y * 0.3f, at.y + f.y * 3f + f.x * 0.3f);
            Engine.Step();
            Assert.True(anim.GetBool("isAttacking"));
            // Once the bite starts the cooldown, the attack flag is cleared and the target is back
            // home at (100, 100).
            Until(() => pent.AttackCoolDown);
            Assert.False(anim.GetBool("isAttacking"));
            Assert.Equal(V(100, 100), target.position);
        }

        [Fact]
        public void AStarPentagon_WokenTwiceReachesAndBitesAStandingPlayerThenGoesHome()
        {
            (AStarPentagon pent, Trigger[] t) = (null, null);
            Level(() => (pent, t) = NewAStarPentagon(EnemiesBehaviour.Asleep, Route(100, 100, 106, 100)));
            pent.GetComponent<Animator>().SetCurrentState("Bite", 1f);
            // The player stands on the far waypoint, and both triggers are fired directly to wake
            // the pentagon.
            Teleport(106, 100);
            pent.OnTriggerActivated(t[0].gameObject);
            pent.OnTriggerActivated(t[1].gameObject);

            Until(() => pent.AttackCoolDown);
            // The bite lands within 1.2 of (106, 100). Within 4 s more the pentagon is home within
            // 1 of its lair and both triggers are re-armed.
            Assert.True(Close(pent.transform, 106, 100, 1.2f));
            Engine.Run(4f);
            Assert.True(Close(pent.transform, 100, 100, 1f) && On(t[0]) && On(t[1]));

            // Woken again as soon as the 20 s are over, its next bite gets its own full cooldown.
            Engine.Run(15.9f);
            Assert.True(pent.AttackCoolDown);
            Until(() => !pent.AttackCoolDown);
            // Woken again with the player at (102, 100), its bite's cooldown still holds a second
            // later.
            Teleport(102, 100);
            pent.OnTriggerActivated(t[0].gameObject);
            pent.OnTriggerActivated(t[1].gameObject);
            Until(() => pent.AttackCoolDown);
            Engine.Run(1f);
            Assert.True(pent.AttackCoolDown);
        }

        [Fact]
        public void J12_ShooterRatSymbols()
        {
            Animator rat = null, symbol = null;
            Player p = Level(() =>
            {
                // The shooter stands at (100, 100) with its muzzle at (101, 100) and fires bullets
                // of the Fire type.
                Shooter(BulletType.Fire);
                rat = Obj("Rat", 0, 0).AddComponent<Animator>();
                // The rat's path is 4 + 4 = 8 units long, so at speed 10 it needs 0.8 s. By 1.2 s
                // it is hidden at (144, 104).
                Add<Rat>(Box("RatTrigger", 130, 100), "m_Rat", rat, "m_RatAnimator", rat, "m_Speed", 10f, "m_Path", Route(140, 100, 144, 100, 144, 104));
                // The symbol trigger sits at (130, 90), apart from the rat trigger, so the symbol
                // shows only when that trigger is entered.
                Add<Symbols>(Box("SymbolTrigger", 130, 90), "m_Anim", symbol = Obj("Symbol", 130, 110).AddComponent<Animator>());
            });

            Teleport(130, 100);
            Assert.True(rat.GetBool("active"));
            Engine.Run(1.2f);
            Assert.True(rat.GetBool("hide") && rat.transform.position == V(144, 104) && !symbol.GetBool("show"));
            Teleport(130, 90);
            Assert.True(symbol.GetBool("show"));

            // Standing in front of the muzzle gets the player shot. The death records the bullet
            // clone's name as the killer.
            Teleport(105, 100);
            Until(() => p.Dead);
            Assert.True(p.GetComponent<Animator>().GetBool("Death"));
            Assert.Equal("Bullet(Clone)", Game.Data.Stage_LastKilledBy);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Enemy_WallBlocksShotsAndSlowBulletSlowsForSixSeconds()
        {
            GameObject wall = null;
            // The solid wall at x 103 blocks the line between the muzzle at 101 and the player at
            // 105.
            Player p = Level(() => wall = Shooter(BulletType.Slow, Box("Wall", 103, 100, false)));
            Animator anim = p.GetComponent<Animator>();
            Teleport(105, 100);
            Engine.Run(2.5f);
            Assert.Null(Game.Find("Bullet(Clone)"));
            wall.SetActive(false);
            Until(() => anim.GetBool("Slow"));
            Teleport(0, 0);
            // While slowed, 0.48 s of walking moves the player only 1.4 to 1.6 units.
            Game.Play("axis Horizontal 1", "wait 0.48", "axis Horizontal 0");
            Assert.InRange(p.transform.position.x, 1.4f, 1.6f);
            // From the point where Slow was seen, the effect still holds after about 5.5 s and is
            // gone by about 6 s.
            Engine.Run(5f);
            Assert.True(anim.GetBool("Slow"));
            Engine.Run(0.5f);
            Assert.False(anim.GetBool("Slow"));

            // In sight, it fires once per its two-second rate.
            Teleport(105, 100);
            Until(() => Game.Find("Bullet(Clone)") != null);
            // Every Bullet alive during the 95 steps goes into one set. Exactly one distinct
            // bullet shows the firing rate.
            HashSet<Bullet> fired = new HashSet<Bullet>();
            for (int i = 0; i < 95; i++)
            {
                Engine.Step();
                fired.UnionWith(UnityEngine.Object.FindObjectsOfType<Bullet>());
            }
            Assert.Single(fired);
        }

        static (FallingGround, Trigger[], Animator[]) Bridge(float speed, int triggers)
        {
            // Three tile waypoints at x 110, 111 and 112 on y 100.
            GameObject path = Route(110, 100, 111, 100, 112, 100);
            Animator[] tiles = path.GetComponentsInChildren<Waypoints>().Select(w => w.gameObject.AddComponent<Animator>()).ToArray();
            // Tile colliders start disabled; the test checks that breaking enables them and that
            // reset disables them again.
            Array.ForEach(tiles, a => a.gameObject.AddComponent<BoxCollider2D>().enabled = false);
            FallingGround fg = Add<FallingGround>(Obj("FallingGround", 110, 100), "m_Path", path, "m_Speed", speed);
            // Trigger i sits at (100 + 4i, 99), so the first is at x 100, the second at 104 and
            // the third at 108.
            Trigger[] t = Enumerable.Range(0, triggers).Select(i => Trig(100 + 4 * i, 99, fg)).ToArray();
            return (Set(fg, "m_Triggers", t), t, tiles);
        }

        static ConductionTrap Conduction(float x, bool row)
        {
            GameObject ball = Obj("Ball", x, 100);
            // The ball starts inactive, and its Animator comes from the ball object itself.
            ball.SetActive(false);
            return Add<ConductionTrap>(Obj("Conduction", x, 98), "m_Ball", ball, "m_BallAnimator", ball.AddComponent<Animator>(),
                "m_Path", Route(x + 2, 100, x + 2, 102, x + 4, 102), "m_Speed", 10f, "m_ActivateTrapRow", row);
        }

        /// <summary>A pentagon on a three-waypoint route; its current behaviour keeps the serialized default, Asleep.</summary>
        static (Pentagon, Trigger[]) NewPentagon(EnemiesBehaviour behaviour, int start, float y)
        {
            // Waypoints at x 100, 104 and 108, linked as a chain: 0 to 1, 1 to both ends, and 2 to
            // 1.
            Waypoints[] w = Route(100, y, 104, y, 108, y).GetComponentsInChildren<Waypoints>();
            (w[0].way, w[1].way, w[2].way) = (new[] { w[1] }, new[] { w[0], w[2] }, new[] { w[1] });
            Pentagon pent = Obj("Pentagon", 100, y).AddComponent<Pentagon>();
            // The body is a child placed at the start waypoint: x = 100 + 4 * start.
            Animator body = Obj("Body", 100 + 4 * start, y, pent.gameObject).AddComponent<Animator>();
            body.gameObject.AddComponent<CircleCollider2D>();
            Add<PentagonCollider>(body.gameObject, "m_pentagon", pent, "audioClips", new[] { new AudioClip(), new AudioClip() });
            // The first trigger is 6 above the lair and the second is 2.5 above the middle
            // waypoint.
            Trigger[] t = { Trig(100, y + 6, pent), Trig(104, y + 2.5f, pent) };
            return (Set(pent, "m_Pentagon", body, "m_Target", Obj("Target", 100, y).transform, "m_Path", w[0].transform.parent, "m_DefaultSpeed", 2f,
                "m_DefaultBehaviour", behaviour, "curWaypointID", start,
                "m_Triggers", t, "PlayerLayer", (LayerMask)1), t);
        }

        static GameObject Shooter(BulletType type, GameObject wall = null)
        {
            GameObject bullet = Box("Bullet", 0, 0);
            // The bullet is a small 0.3 by 0.3 trigger box that becomes the prefab the enemy
            // fires.
            bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            bullet.layer = 2;
            BulletData data = ScriptableObject.CreateInstance<BulletData>();
            data.BulletSpeed = 10f;
            Engine.MakePrefab(Add<Bullet>(bullet, "m_BulletData", data, "m_BulletType", type).gameObject);
            GameObject enemy = Obj("Shooter", 100, 100);
            Add<Enemy>(enemy, "m_BulletSpawnPoint", Obj("Muzzle", 101, 100, enemy).transform, "m_Bullet", bullet);
            // Hands back the wall it was given, so a build callback can create the wall and
            // capture it in one expression.
            return wall;
        }

        /// <summary>An A* pentagon with its lair at (100, 100), walking the route, woken by triggers at (100, 94) and (106, 94).</summary>
        static (AStarPentagon, Trigger[]) NewAStarPentagon(EnemiesBehaviour behaviour, GameObject route)
        {
            GameObject go = Obj("AStarPentagon", 100, 100);
            // The Rigidbody2D, Seeker and pentagon share one object at (100, 100). Target and lair
            // also start there.
            AStarPentagon pent = go.AddComponent<Rigidbody2D>().gameObject.AddComponent<Seeker>().gameObject.AddComponent<AStarPentagon>();
            Trigger[] t = { Trig(100, 94, pent), Trig(106, 94, pent) };
            return (Set(pent, "m_Pentagon", go.AddComponent<Animator>(), "m_WayPointsContainer", route,
                "target", Obj("Target", 100, 100).transform, "lair", Obj("Lair", 100, 100).transform, "m_DefaultSpeed", 3f,
                "m_DefaultBehaviour", behaviour, "m_Triggers", t, "PlayerLayer", (LayerMask)1), t);
        }

        static GameObject Route(params float[] xy)
        {
            // The parent sits on the first point. Arguments are read as x, y pairs, so an empty or
            // odd-length list throws IndexOutOfRangeException.
            GameObject path = Obj("Route", xy[0], xy[1]);
            for (int i = 0; i < xy.Length; i += 2)
            {
                Obj("Point", xy[i], xy[i + 1], path).AddComponent<Waypoints>();
            }
            return path;
        }

        static Trigger Trig(float x, float y, TriggerableObject target)
        {
            GameObject go = Box("Trigger", x, y);
            // Each trigger carries an AudioSource with a PlaySound. It fires its target for
            // objects tagged Player.
            go.AddComponent<AudioSource>().gameObject.AddComponent<PlaySound>();
            return Add<Trigger>(go, "m_ObjectToTrigger", target, "m_ActivateWithTag", "Player");
        }

        static GameObject Box(string name, float x, float y, bool trigger = true)
        {
            GameObject go = Obj(name, x, y);
            // Trigger colliders are the default; pass false for solid obstacles such as walls.
            go.AddComponent<BoxCollider2D>().isTrigger = trigger;
            return go;
        }

        static GameObject Obj(string name, float x, float y, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            // A null parent leaves the object at the root.
            go.transform.SetParent(parent?.transform, false);
            // Positions are set in world coordinates after parenting, so child coordinates
            // throughout are absolute.
            go.transform.position = V(x, y);
            return go;
        }

        /// <summary>
        /// Creates the component, then fills it through Set.
        /// </summary>
        static T Add<T>(GameObject go, params object[] fields) where T : Component => Set(go.AddComponent<T>(), fields);

        /// <summary>
        /// Takes alternating name and value arguments. An odd count throws on the missing value,
        /// and a name that is not a string throws InvalidCastException. Returns the target so
        /// builders can chain it.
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
        /// Only non-public instance fields declared on the runtime type are found; if none matches,
        /// GetValue is called on null and throws NullReferenceException.
        /// </summary>
        static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// The level is entered before the scene loads, so the build callback runs with the player
        /// already present. The returned player is the one from Game.EnterLevel.
        /// </summary>
        static Player Level(Action build)
        {
            Player p = Game.EnterLevel();
            Engine.AddScene("Test", build);
            Engine.LoadScene("Test");
            return p;
        }

        static Animator Anim(string name) => Game.Find(name).GetComponent<Animator>();

        static Vector3 V(float x, float y) => new Vector3(x, y, 0);

        /// <summary>
        /// Compares only x and y, and the distance must be strictly below the limit.
        /// </summary>
        static bool Close(Component c, float x, float y, float distance) => Vector2.Distance(c.transform.position, new Vector2(x, y)) < distance;

        /// <summary>
        /// Checks activeSelf, not activeInHierarchy. With no arguments it returns true.
        /// </summary>
        static bool On(params Component[] cs) => Array.TrueForAll(cs, c => c.gameObject.activeSelf);

        static Transform Body(Pentagon p) => Field<Animator>(p, "m_Pentagon").transform;

        static void Teleport(float x, float y)
        {
            // One step after the move lets triggers and sights react before the next assertion.
            Singleton<Player>.Instance.transform.position = V(x, y);
            Engine.Step();
        }

        static void Until(Func<bool> done)
        {
            // Gives up after 500 steps. The final assertion then turns a condition that never came
            // true into a test failure instead of a hang.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Engine.Step();
            }
            Assert.True(done());
        }
    }
}

/*
 * Sends gameplay events to Unity Analytics as named custom events, each built from a new parameter
 * dictionary. Every method adds the game mode and level numbers first, then the values specific to
 * that event, such as a position, the cause of death, or completion figures. The class derives
 * from Singleton, and when it is destroyed it flushes any queued events.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Analytics;

namespace RalbeTec.SMC {
    public class AnaliticsManager : Singleton<AnaliticsManager> {
        #region Level Logging

        /// <summary>
        /// The death position is stored as a boxed Vector3 rather than split into x, y and z
        /// entries; killedBy is added exactly as given.
        /// </summary>
        public void PlayerDied (int gameModeNumber, int levelNumber, Vector3 deathPosition, string killedBy) {
            Dictionary<string, object> dictionary = new Dictionary<string, object> ();

            dictionary.Add ("GameModeNumber", gameModeNumber);
            dictionary.Add ("LevelNumber", levelNumber);

            dictionary.Add ("Position", deathPosition);
            dictionary.Add ("KilledBy", killedBy);

            Analytics.CustomEvent ("PlayerDied", dictionary);
        }

        /// <summary>
        /// Records where the boost was activated, under the same "Position" key that PlayerDied
        /// uses for death positions.
        /// </summary>
        public void PlayerUsedBoost (int gameModeNumber, int levelNumber, Vector3 boostActivatePosition) {
            Dictionary<string, object> dictionary = new Dictionary<string, object> ();

            dictionary.Add ("GameModeNumber", gameModeNumber);
            dictionary.Add ("LevelNumber", levelNumber);

            dictionary.Add ("Position", boostActivatePosition);

            Analytics.CustomEvent ("PlayerUsedBoost", dictionary);
        }

        /// <summary>
        /// The event name sent is "LevelSaved", not the method's name, so reports must look for
        /// "LevelSaved".
        /// </summary>
        public void PlayerSaved (int gameModeNumber, int levelNumber) {
            Dictionary<string, object> dictionary = new Dictionary<string, object> ();

            dictionary.Add ("GameModeNumber", gameModeNumber);
            dictionary.Add ("LevelNumber", levelNumber);

            Analytics.CustomEvent ("LevelSaved", dictionary);
        }

        public void PlayerNewLife (int gameModeNumber, int levelNumber) {
            Dictionary<string, object> dictionary = new Dictionary<string, object> ();

            dictionary.Add ("GameModeNumber", gameModeNumber);
            dictionary.Add ("LevelNumber", levelNumber);

            Analytics.CustomEvent ("PlayerNewLife", dictionary);
        }

        /// <summary>
        /// The completion time, death count and life count are sent unchanged; no units or ranges
        /// are enforced here.
        /// </summary>
        public void LevelComplete (int gameModeNumber, int levelNumber, float timeToComplete, int numDeaths, int numLives) {
            Dictionary<string, object> dictionary = new Dictionary<string, object> ();

            dictionary.Add ("GameModeNumber", gameModeNumber);
            dictionary.Add ("LevelNumber", levelNumber);

            dictionary.Add ("TimeToComplete", timeToComplete);
            dictionary.Add ("NumDeaths", numDeaths);
            dictionary.Add ("NumLives", numLives);

            Analytics.CustomEvent ("LevelComplete", dictionary);
        }

        /// <summary>
        /// FlushEvents runs after the base teardown and sends events still waiting in the queue, so
        /// events logged just before destruction are not held back.
        /// </summary>
        protected override void OnDestroy () {
            base.OnDestroy ();
            Analytics.FlushEvents ();
        }

        #endregion
    }
}

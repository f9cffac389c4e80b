/*
 * Controls the game's audio mixer. Linear volume values are turned into decibel parameters, and
 * master volume can be muted and later restored. Pause and game-over moods are set by moving
 * between mixer snapshots. The SFX, music and master parameters are exposed by name on the mixers
 * of the assigned groups, and the master parameter is reached through MusicGroup's mixer.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace RalbeTec.SMC {
    public class AudioManager : Singleton<AudioManager> {
        public AudioMixerGroup SFXGroup;
        public AudioMixerGroup MusicGroup;

        public AudioMixerGroup TimerGroup;

        public AudioMixerSnapshot PausedSnapshot;
        public AudioMixerSnapshot UnpausedSnapshot;
        public AudioMixerSnapshot GameOverSnapshot;

        /// <summary>
        /// Maps a linear volume to decibels by clamping it to 0.0001–10 and then taking 20·log10.
        /// For example, 1 gives 0 dB, 0.5 gives about −6 dB, 0.0001 gives −80 dB and 10 gives +20
        /// dB. The clamp keeps Log10 away from zero and negative input.
        /// </summary>
        public void SetSoundEffectVolume (float volume) {
            volume = Mathf.Clamp (volume, 0.0001f, 10f);
            float volumeInDb = Mathf.Log10 (volume) * 20;

            SFXGroup.audioMixer.SetFloat ("sfxVolume", volumeInDb);
        }

        public void SetMusicVolume (float volume) {
            volume = Mathf.Clamp (volume, 0.0001f, 10f);
            float volumeInDb = Mathf.Log10 (volume) * 20;

            MusicGroup.audioMixer.SetFloat ("musicVolume", volumeInDb);
        }

        public void SetMasterVolume (float volume) {
            volume = Mathf.Clamp (volume, 0.0001f, 10f);
            float volumeInDb = Mathf.Log10 (volume) * 20;

            MusicGroup.audioMixer.SetFloat ("masterVolume", volumeInDb);
        }

        private float unmutedMasterVolume;

        /// <summary>
        /// Acts as a toggle. If the master level is above −80 dB, it saves that level and drops to
        /// −80. Otherwise it restores the saved level. unmutedMasterVolume starts at 0, so unmuting
        /// before any mute sets 0 dB.
        /// </summary>
        public void MuteMaster () {
            MusicGroup.audioMixer.GetFloat ("masterVolume", out float curVolume);
            // Muting keeps the volume the player set, and unmuting gives it back.
            float newVolume = unmutedMasterVolume;
            if (curVolume > -80f) {
                unmutedMasterVolume = curVolume;
                newVolume = -80f;
            }

            MusicGroup.audioMixer.SetFloat ("masterVolume", newVolume);
        }

        public void SetTimerPitch (float pitch) {
            TimerGroup.audioMixer.SetFloat ("timerPitch", pitch);
        }

        public void SetPauseSnapshot (bool paused) {
            if (paused) {
                // Each snapshot change blends over 0.1 seconds rather than switching at once.
                PausedSnapshot.TransitionTo (.1f);
            } else {
                UnpausedSnapshot.TransitionTo (.1f);
            }
        }

        public void SetGameOverSnapshot () {
            GameOverSnapshot.TransitionTo (.1f);
        }
    }
}

/*
 * Plays clips, looping music and vibration for its GameObject. It falls back to the AudioSource on
 * the same object when none is assigned, and to its own transform as the sound origin. In Gameplay
 * state, when the parent's root is tagged Trap, each effect runs only if the player is closer than
 * distance to the origin; otherwise it runs unconditionally.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class PlaySound : MonoBehaviour
    {
        public AudioSource sound;

        [SerializeField]
        private float distance = 5f;
        [SerializeField]
        private Transform soundOrigem;

        private void Awake()
        {
            if (sound == null)
            {
                sound = gameObject.GetComponent<AudioSource>();
            }
        }

        private void Start()
        {
            if (soundOrigem == null)
            {
                soundOrigem = this.transform;
            }
        }

        public void PlayClip(AudioClip clip)
        {
            // transform.parent.root is the topmost ancestor, so the Trap tag is read from the
            // hierarchy's root. With distance 5, a player 4 units away gets the effect and one 6
            // units away does not.
            if (Singleton<GameManager>.Instance.CurGameState.Equals(GameState.Gameplay) && transform.parent != null && transform.parent.root != null && transform.parent.root.gameObject.tag.Equals("Trap"))
            {
                if (Vector2.Distance(Singleton<Player>.Instance.transform.position, soundOrigem.position) < distance)
                {
                    // Stop first cuts whatever this source is playing before the one-shot starts.
                    sound.Stop();
                    sound.PlayOneShot(clip);
                }
            }
            else
            {
                sound.Stop();
                sound.PlayOneShot(clip);
            }
        }

        public void SetGameOverSnapshot()
        {
            Singleton<AudioManager>.Instance.SetGameOverSnapshot();
        }

        public void PlayMusic(AudioClip clip)
        {
            if (Singleton<GameManager>.Instance.CurGameState.Equals(GameState.Gameplay) && transform.parent != null && transform.parent.root != null && transform.parent.root.gameObject.tag.Equals("Trap"))
            {
                if (Vector2.Distance(Singleton<Player>.Instance.transform.position, soundOrigem.position) < distance)
                {
                    sound.clip = clip;
                    sound.loop = true;
                    sound.Play();
                }
            }
            else
            {
                sound.clip = clip;
                sound.loop = true;
                sound.Play();
            }
        }

        public void StopMusic()
        {
            // This clears the loop flag that PlayMusic sets, then stops the source.
            sound.loop = false;
            sound.Stop();
        }

        public void Vibrate()
        {
            if (Singleton<GameManager>.Instance.CurGameState.Equals(GameState.Gameplay) && transform.parent != null && transform.parent.root != null && transform.parent.root.gameObject.tag.Equals("Trap"))
            {
                if (Vector2.Distance(Singleton<Player>.Instance.transform.position, soundOrigem.position) < distance)
                {
                    Singleton<InputManager>.Instance.Vibrate(Vector2.one, 0.5f);
                }
            }
            else
            {
                Singleton<InputManager>.Instance.Vibrate(Vector2.one, 0.5f);
            }
        }
    }
}

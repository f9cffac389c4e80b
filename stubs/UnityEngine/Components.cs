// Stand-in for Unity's UnityEngine built-in components (Animator, audio, rendering, camera, UI,
// EventSystem, PlayableDirector): only what the game calls, plus the host calls
// (Animator.SetCurrentState, PlayableDirector.duration).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Tag;
        internal float m_NormalizedTime;

        public float normalizedTime { get { return m_NormalizedTime; } }

        public bool IsTag(string tag)
        {
            return m_Tag != null && m_Tag == tag;
        }

        public bool IsName(string name)
        {
            return m_Tag != null && m_Tag == name;
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private HashSet<string> m_Triggers = new HashSet<string>();
        private AnimatorStateInfo m_State;

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { return m_Ints.TryGetValue(name, out int v) ? v : 0; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { return m_Triggers.Contains(name) || (m_Bools.TryGetValue(name, out bool v) && v); }
        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_State;
        }

        public void SetCurrentState(string tag, float normalizedTime)
        {
            m_State = new AnimatorStateInfo { m_Tag = tag, m_NormalizedTime = normalizedTime };
        }

        internal override void OnCloned()
        {
            m_Floats = new Dictionary<string, float>(m_Floats);
            m_Ints = new Dictionary<string, int>(m_Ints);
            m_Bools = new Dictionary<string, bool>(m_Bools);
            m_Triggers = new HashSet<string>(m_Triggers);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name = "")
        {
            m_Name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { isPlaying = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { isPlaying = true; }

        internal override void OnCloned()
        {
            isPlaying = false;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name = "")
        {
            m_Name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindLive(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.m_Enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = orthographicSize / (Screen.height * 0.5f);
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width * 0.5f) * unit, c.y + (position.y - Screen.height * 0.5f) * unit, c.z + position.z);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        internal static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        public bool sendNavigationEvents = true;
        public GameObject firstSelectedGameObject;

        public static EventSystem current
        {
            get { return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null; }
            set
            {
                if (value != null && s_Enabled.Remove(value))
                {
                    s_Enabled.Add(value);
                }
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        protected virtual void OnEnable()
        {
            s_Enabled.Remove(this);
            s_Enabled.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Enabled.Remove(this);
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
        Delayed
    }

    public class PlayableDirector : Behaviour
    {
        internal static readonly List<PlayableDirector> s_Playing = new List<PlayableDirector>();
        private double m_StartTime;

        public double duration;

        public PlayState state { get; private set; }

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            state = PlayState.Playing;
            m_StartTime = Time.s_Time;
            if (!s_Playing.Contains(this))
            {
                s_Playing.Add(this);
            }
            Engine.Raise(played, this);
        }

        public void Stop()
        {
            bool wasPlaying = state == PlayState.Playing;
            state = PlayState.Paused;
            s_Playing.Remove(this);
            if (wasPlaying)
            {
                Engine.Raise(stopped, this);
            }
        }

        internal static void CheckAll()
        {
            foreach (PlayableDirector d in s_Playing.ToArray())
            {
                if (d.m_Destroyed)
                {
                    s_Playing.Remove(d);
                }
                else if (Time.s_Time - d.m_StartTime + 1e-5 >= d.duration)
                {
                    d.Stop();
                }
            }
        }

        internal override void OnCloned()
        {
            state = PlayState.Paused;
        }
    }
}

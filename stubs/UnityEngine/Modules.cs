// Stand-in for Unity's UnityEngine.SceneManagement, .UI, .EventSystems, .Playables, .Audio,
// .Analytics and .Events: only what the game calls, plus the host calls (Engine,
// PlayableDirector.duration, AudioMixer.currentSnapshot, Analytics.RecordedEvents).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name => m_Data?.name;
        public int buildIndex => m_Data != null ? m_Data.buildIndex : -1;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public bool IsValid() => isLoaded;

        public GameObject[] GetRootGameObjects()
        {
            // An unloaded scene gives an empty array here, unlike Unity, which throws an
            // ArgumentException.
            SceneData data = isLoaded ? m_Data : null;
            return Engine.s_Objects.Where(g => data != null && (object)g.transform.parent == null && g.m_Scene == data).ToArray();
        }
    }

    // Scenes are built by the builders registered with Engine.AddScene; build index = registration order.
    public static class SceneManager
    {
        public static int sceneCount => Engine.s_Loaded.Count;
        public static Scene GetActiveScene() => new Scene(Engine.s_Active);
        public static Scene GetSceneAt(int index) => new Scene(Engine.s_Loaded[index]);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(Engine.NewScene(sceneName), false, mode);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Queue(Engine.s_Loaded.Find(s => s.buildIndex == sceneBuildIndex), true, 0);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Queue(Engine.s_Loaded.Find(s => s.name == sceneName), true, 0);

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.isLoaded)
            {
                Engine.s_Active = scene.m_Data;
            }
            else
            {
                Debug.LogError("SceneManager.SetActiveScene failed; the scene is not loaded");
            }
            return scene.isLoaded;
        }

        private static AsyncOperation Queue(SceneData data, bool unload, LoadSceneMode mode)
        {
            if (data == null)
            {
                Debug.LogError("No such scene to " + (unload ? "unload" : "load"));
                return null;
            }
            AsyncOperation op = new AsyncOperation { m_Scene = data, m_Unload = unload, m_Mode = mode, m_Frame = Engine.s_Frame };
            Engine.s_Operations.Add(op);
            return op;
        }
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

        public GameObject currentSelectedGameObject { get; private set; }

        // The most recently enabled one.
        public static EventSystem current => s_Enabled.LastOrDefault();

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        protected virtual void OnEnable()
        {
            s_Enabled.Remove(this);
            s_Enabled.Add(this);
        }

        protected virtual void OnDisable() => s_Enabled.Remove(this);
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    // Plays no timeline: Play raises played, and stopped comes once duration seconds of game time have passed.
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
            s_Playing.Remove(this);
            s_Playing.Add(this);
            Engine.Try(() => played?.Invoke(this));
        }

        public void Stop()
        {
            bool wasPlaying = state == PlayState.Playing;
            state = PlayState.Paused;
            s_Playing.Remove(this);
            if (wasPlaying)
            {
                Engine.Try(() => stopped?.Invoke(this));
            }
        }

        internal static void CheckAll()
        {
            s_Playing.RemoveAll(d => d.m_Destroyed);
            s_Playing.Where(d => Time.s_Time - d.m_StartTime + 1e-5 >= d.duration).ToList().ForEach(d => d.Stop());
        }

        internal override void OnCloned() => state = PlayState.Paused;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public AudioMixer(string name = "")
        {
            m_Name = name;
        }

        // The snapshot last transitioned to.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        /// <summary>
        /// Any name is stored and true returned, unlike Unity, which returns false for a parameter
        /// the mixer does not expose; GetFloat likewise knows only values set here, not a mixer's
        /// own defaults.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name = "", AudioMixer audioMixer = null)
        {
            m_Name = name;
            this.audioMixer = audioMixer;
        }

        public AudioMixer audioMixer { get; set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(string name = "", AudioMixer audioMixer = null)
        {
            m_Name = name;
            this.audioMixer = audioMixer;
        }

        public AudioMixer audioMixer { get; set; }

        /// <summary>
        /// timeToReach is ignored and the snapshot takes over at once by being recorded as
        /// currentSnapshot, while Unity blends mixer values over that time.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
            {
                audioMixer.currentSnapshot = this;
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled
    }

    public static class Analytics
    {
        // Every CustomEvent call, in order: the event name and a copy of its values.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> RecordedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static int FlushCount { get; private set; }

        /// <summary>
        /// Nothing is sent anywhere and Ok is always returned, whereas Unity's can return other
        /// results such as NotInitialized or AnalyticsDisabled.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            RecordedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, new Dictionary<string, object>(eventData ?? new Dictionary<string, object>())));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult FlushEvents()
        {
            FlushCount++;
            return AnalyticsResult.Ok;
        }

        internal static void Reset()
        {
            RecordedEvents.Clear();
            FlushCount = 0;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

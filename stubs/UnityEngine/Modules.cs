// Stand-in for Unity's UnityEngine.SceneManagement, UnityEngine.Audio, UnityEngine.Analytics and
// UnityEngine.Events: only what the game calls, plus the host calls (Engine, the mixers' and
// Analytics' recorded state).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data)
        {
            m_Data = data;
        }

        public string name { get { return m_Data?.name; } }
        public int buildIndex { get { return m_Data != null ? m_Data.buildIndex : -1; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }

        public bool IsValid()
        {
            return isLoaded;
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public bool Equals(Scene other) { return m_Data == other.m_Data; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Data != null ? m_Data.GetHashCode() : 0; }
    }

    public static class SceneManager
    {
        public static int sceneCount
        {
            get { return Engine.s_Loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.s_Active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded");
                return false;
            }
            Engine.s_Active = scene.m_Data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Engine.s_Loaded[index]);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            SceneData data = Engine.NewScene(sceneName);
            if (data == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return Queue(new AsyncOperation { m_Scene = data, m_Mode = mode });
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return Unload(Engine.s_Loaded.Find(s => s.buildIndex == sceneBuildIndex));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Unload(Engine.s_Loaded.Find(s => s.name == sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            return Unload(scene.isLoaded ? scene.m_Data : null);
        }

        private static AsyncOperation Unload(SceneData data)
        {
            if (data == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            return Queue(new AsyncOperation { m_Scene = data, m_Unload = true });
        }

        private static AsyncOperation Queue(AsyncOperation op)
        {
            op.m_Frame = Engine.s_Frame;
            Engine.s_Operations.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public AudioMixer(string name)
        {
            m_Name = name;
        }

        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Floats.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name, AudioMixer audioMixer)
        {
            m_Name = name;
            this.audioMixer = audioMixer;
        }

        public AudioMixer audioMixer { get; private set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(string name, AudioMixer audioMixer)
        {
            m_Name = name;
            this.audioMixer = audioMixer;
        }

        public AudioMixer audioMixer { get; private set; }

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
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> RecordedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static int FlushCount { get; private set; }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            RecordedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, data));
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

    [Serializable]
    public class UnityEvent
    {
        private UnityAction m_Calls;

        public void AddListener(UnityAction call) { m_Calls += call; }
        public void RemoveListener(UnityAction call) { m_Calls -= call; }
        public void RemoveAllListeners() { m_Calls = null; }
        public void Invoke() { m_Calls?.Invoke(); }
    }
}

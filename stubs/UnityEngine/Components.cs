// Stand-in for Unity's UnityEngine built-in components and assets (Animator, audio, renderer,
// camera, canvas group, sprite): only what the game calls, plus the host call
// Animator.SetCurrentState.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public struct AnimatorStateInfo
{
    internal string m_Tag;
    internal float m_NormalizedTime;

    public float normalizedTime => m_NormalizedTime;
    public bool IsTag(string tag) => m_Tag != null && m_Tag == tag;
    /// <summary>
    /// Compares the name against the same string as IsTag; Unity checks IsName against the state's
    /// name, which is separate from its tag.
    /// </summary>
    public bool IsName(string name) => m_Tag != null && m_Tag == name;
}

// Keeps parameters only; a trigger reads as a bool that stays set until ResetTrigger.
public class Animator : Behaviour
{
    private Dictionary<string, object> m_Params = new Dictionary<string, object>();
    private AnimatorStateInfo m_State;

    public void SetFloat(string name, float value) => m_Params[name] = value;
    public float GetFloat(string name) => m_Params.TryGetValue(name, out object v) && v is float f ? f : 0f;
    public void SetInteger(string name, int value) => m_Params[name] = value;
    public int GetInteger(string name) => m_Params.TryGetValue(name, out object v) && v is int i ? i : 0;
    public void SetBool(string name, bool value) => m_Params[name] = value;
    public bool GetBool(string name) => m_Params.TryGetValue(name, out object v) && v is bool b && b;
    public void SetTrigger(string name) => m_Params[name] = true;
    public void ResetTrigger(string name) => m_Params[name] = false;
    /// <summary>
    /// layerIndex is ignored: every layer reports the one state set by SetCurrentState.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;
    public void SetCurrentState(string tag, float normalizedTime) => m_State = new AnimatorStateInfo { m_Tag = tag, m_NormalizedTime = normalizedTime };
    internal override void OnCloned() => m_Params = new Dictionary<string, object>(m_Params);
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

    /// <summary>
    /// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    public void PlayOneShot(AudioClip clip) => isPlaying = true;
    internal override void OnCloned() => isPlaying = false;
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
    public bool orthographic = true;

    public static Camera main => Engine.FindLive(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.m_Enabled && c.tag == "MainCamera");

    // The screen centre maps to the camera position; half the screen height is orthographicSize units.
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

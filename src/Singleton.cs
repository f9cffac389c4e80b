using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// One live instance per type, reachable as Singleton&lt;T&gt;.Instance. Per-scene singletons
    /// are made again with each scene, so the newest one replaces a destroyed one.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;

        public static T Instance
        {
            get
            {
                // Before any Awake has registered one, the live object is looked up.
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<T>();
                }
                return s_Instance;
            }
        }

        protected virtual void Awake()
        {
            s_Instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }
    }
}

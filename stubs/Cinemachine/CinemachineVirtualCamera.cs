// Stand-in for Cinemachine: a virtual camera is its priority, lens and Follow target; nothing is
// rendered. CinemachineBrain puts the main camera where the live one is.
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5f };
        public Transform Follow;

        private static int s_Activations;
        internal int m_Activation;

        void OnEnable()
        {
            m_Activation = ++s_Activations;
        }
    }
}

// Stand-in for Cinemachine: a virtual camera is its priority and lens; nothing is rendered.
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
    }
}

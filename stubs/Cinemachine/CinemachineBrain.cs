// Stand-in for Cinemachine's brain: after each frame's updates the camera it is on cuts to the live
// virtual camera (the enabled one with the highest Priority; of equals, the one enabled last),
// taking its lens size and, where it has a Follow target, the target's x and y. No blends.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCamera live = null;
            foreach (CinemachineVirtualCamera vcam in FindObjectsOfType<CinemachineVirtualCamera>())
            {
                if (vcam.enabled && (live == null || vcam.Priority > live.Priority || (vcam.Priority == live.Priority && vcam.m_Activation > live.m_Activation)))
                {
                    live = vcam;
                }
            }
            if (live == null)
            {
                return;
            }
            GetComponent<Camera>().orthographicSize = live.m_Lens.OrthographicSize;
            if (live.Follow != null)
            {
                transform.position = new Vector3(live.Follow.position.x, live.Follow.position.y, transform.position.z);
            }
        }
    }
}

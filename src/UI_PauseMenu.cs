using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// The pause screen; its controls panel is hidden with it.
    /// </summary>
    public class UI_PauseMenu : MonoBehaviour
    {
        public GameObject ControlsHUD;
    }
}

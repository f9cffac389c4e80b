using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// The in-game HUD screen; UIManager shows and hides it.
    /// </summary>
    public class UI_HUD : MonoBehaviour
    {
    }
}

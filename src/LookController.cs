/*
 * Each frame, drives the Animator's "Horizontal" and "Vertical" floats from raw axis input, or
 * from the mouse's world position when neither axis is held.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class LookController : MonoBehaviour
    {
        private Animator anim;
        private Vector2 controllerInput;

        /// <summary>
        /// Reference to the camera in the Main Menu Mogul.
        /// </summary>
        [SerializeField]
        private Camera m_MainMenuCamera;


        private void Start()
        {
            anim = GetComponent<Animator>();
        }

        void Update()
        {
            // Any nonzero axis value takes priority over the mouse for that frame.
            if (Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0)
            {
                controllerInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            }
            else
            {
                Vector3 mousePosition = m_MainMenuCamera.ScreenToWorldPoint(Input.mousePosition);
                // The full 3D point, z included, is normalized, so x and y each stay within -1 to
                // 1.
                controllerInput = new Vector2(mousePosition.normalized.x, mousePosition.normalized.y);
            }

            anim.SetFloat("Horizontal", controllerInput.x);
            anim.SetFloat("Vertical", controllerInput.y);
        }
    }
}

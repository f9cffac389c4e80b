/*
 * Drives the door animator's "Closing" bool from 2D trigger contacts: it is set true when a
 * collider tagged "Player" enters and false when it exits, and other colliders are ignored.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class ClosingDoor : MonoBehaviour
    {

        [SerializeField]
        private Animator m_ClosingAnim;

        void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == "Player")
            {
                m_ClosingAnim.SetBool("Closing", true);
            }
        }

        void OnTriggerExit2D(Collider2D coll)
        {
            if (coll.tag == "Player")
            {
                m_ClosingAnim.SetBool("Closing", false);
            }
        }
    }

}

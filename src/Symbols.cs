/*
 * Plays the show animation whenever an object tagged Player enters this trigger; no other tag has
 * any effect.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class Symbols : MonoBehaviour {

        [SerializeField]
        private Animator m_Anim;

        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == "Player")
            {
                m_Anim.SetTrigger("show");
            }
        }

    }
}

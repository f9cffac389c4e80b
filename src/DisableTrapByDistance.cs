/*
 * Once Activate is called, checks the player's 2D distance immediately and then every two seconds.
 * The first time it exceeds distance, it turns the animator's "Active" off, re-enables the first
 * two triggers and then stays idle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    public class DisableTrapByDistance : MonoBehaviour
    {
        [SerializeField] private float distance = 5;

        [SerializeField] private bool IsActive = true;
        [SerializeField] private List<GameObject> triggers;
        [SerializeField] private Animator anim;


        public void Activate()
        {
            InvokeRepeating("CheckDistance", 0, 2);
        }

        private void CheckDistance()
        {
            // Needs at least two triggers listed.
            if (IsActive && triggers != null && triggers.Count > 1)
            {
                if (Vector2.Distance(gameObject.transform.position, Player.Instance.gameObject.transform.position) > distance)
                {
                    IsActive = false;
                    anim.SetBool("Active", false);
                    triggers[0].SetActive(true);
                    triggers[1].SetActive(true);
                }
            }
        }
    }
}

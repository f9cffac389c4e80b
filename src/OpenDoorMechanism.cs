/*
 * Fires the animator's Activate trigger every time this object's trigger activates, after the base
 * handling runs.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class OpenDoorMechanism : TriggerableObject 
    {
        [SerializeField]
        private Animator anim;

        public override void OnTriggerActivated(GameObject trigger)
        {
            base.OnTriggerActivated(trigger);
            anim.SetTrigger("Activate");
        }
    }
}

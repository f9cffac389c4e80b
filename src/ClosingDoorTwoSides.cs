/*
 * Plays this door's animation each time its trigger fires, passing the Inspector-set active flag
 * as the animator's Activate bool.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class ClosingDoorTwoSides : TriggerableObject
    {
        [SerializeField]
        private Animator anim;

        [SerializeField]
        private bool active;

        public override void OnTriggerActivated(GameObject trigger)
        {
            base.OnTriggerActivated(trigger);
            anim.SetBool("Activate", active);
        }
    }
}

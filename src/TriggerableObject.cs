/*
 * Base class whose virtual handlers, empty here, receive the Trigger GameObject on activation or
 * deactivation.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class TriggerableObject : MonoBehaviour
    {
        public virtual void OnTriggerActivated(GameObject trigger)
        {
        }

        public virtual void OnTriggerDeactivated(GameObject trigger)
        {
        }
    }
}

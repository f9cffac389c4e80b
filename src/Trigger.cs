/*
 * Activates a TriggerableObject when a collider with the configured tag enters. It plays the clip
 * through this object's PlaySound, sets isActivated, notifies the target and, when assigned,
 * activates DisableByDistanceScript. An exit with the same tag clears the flag and notifies
 * deactivation.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class Trigger : MonoBehaviour
    {
        [SerializeField]
        private TriggerableObject m_ObjectToTrigger;

        [SerializeField]
        private string m_ActivateWithTag;

        [SerializeField]
        private bool isActivated;

        [SerializeField]
        private AudioClip m_AudioClip;

        private PlaySound sound;

        [Header("Desable By distance")]
        [SerializeField]
        private DisableTrapByDistance DisableByDistanceScript;

        void Awake()
        {
            // The PlaySound component must be on this same GameObject.
            sound = gameObject.GetComponent<PlaySound>();
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            // isActivated blocks repeated entries until an exit clears it; if it is set in the
            // inspector, entries are ignored until the first exit.
            if(coll.tag == m_ActivateWithTag && !isActivated)
            {
                sound.PlayClip(m_AudioClip);
                Activate(true);
                m_ObjectToTrigger.OnTriggerActivated(gameObject);

                if (DisableByDistanceScript != null)
                {
                    DisableByDistanceScript.Activate();
                }
            }
        }

        void OnTriggerExit2D(Collider2D coll)
        {
            if (coll.tag == m_ActivateWithTag)
            {
                Activate(false);
                m_ObjectToTrigger.OnTriggerDeactivated(gameObject);
            }
        }

        public bool GetIsActive()
        {
            return isActivated;
        }

        public void Activate(bool activate)
        {
            isActivated = activate;
        }

        public void DisableTrigger()
        {
            gameObject.SetActive(false);
        }
    }
}

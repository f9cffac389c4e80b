/*
 * Breaks a row of ground pieces, the active children of a path object, one after another when a
 * trigger fires, then restores them five seconds after the last. OnTriggerActivated picks the
 * direction by reversing the piece list as needed and raises m_Activated. Update starts the
 * TrapRow coroutine from that flag. TrapRow ends by calling ResetTrap, which re-arms the triggers.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Falling ground trap that triggers after player contact and falls in chain reaction
    /// </summary>
    public class FallingGround : Trap
    {
        [SerializeField] private float m_Speed = 0.3f;
        [SerializeField] private float m_MinDistanceToNextPoint = 0.5f;
        [SerializeField] private GameObject m_Path;

        [SerializeField] private bool m_Activated;
        /// <summary>
        /// Public so other code can ask for a reset; Update handles it on the next frame.
        /// </summary>
        public bool m_ResetTrap;
        [SerializeField] private List<Trigger> m_Triggers;
        [SerializeField] private List<Transform> waypoints;
        [SerializeField] private int curWaypointID;
        [SerializeField] private bool m_ActivateOnSecondTime;
        [SerializeField] private bool triggered = false;
        [SerializeField] private int timesTriggered; 

        private void Awake()
        {
            foreach (Transform aRoute in m_Path.transform)
            {
                if (aRoute.gameObject.activeInHierarchy)
                    waypoints.Add(aRoute);
            }

            curWaypointID = 0;
        }

        private void Update()
        {
            // A death stops a run before its reset step, so the pieces stay broken until
            // m_ResetTrap is set.
            if (Player.Instance.Dead)
            {
                StopAllCoroutines();
            }
            if (m_Activated)
            {
                m_Activated = false;
                StartCoroutine("TrapRow");
            }

            if (m_ResetTrap)
            {
                ResetTrap();
                m_ResetTrap = false;
            }
        }

        public override void OnTriggerActivated(GameObject trigger)
        {
            // Only the first trigger counts until ResetTrap clears this.
            if (!triggered)
            {
                base.OnTriggerActivated(trigger);

                // timesTriggered records which way the list is turned: 0 for path order, 1 for
                // reversed. Triggers 0 and 2 want path order and any other wants it reversed; the
                // list is reversed only when the stored way differs. For example, trigger 1 with 0
                // stored reverses the list and stores 1.
                if (trigger.GetInstanceID().Equals(m_Triggers[0].gameObject.GetInstanceID()))
                {
                    if (!timesTriggered.Equals(0))
                    {
                        waypoints.Reverse();
                    }
                    timesTriggered = 0;
                }
                else
                {
                    if (m_Triggers.Count > 2 && m_Triggers[2] != null)
                    {
                        if (trigger.GetInstanceID().Equals(m_Triggers[2].gameObject.GetInstanceID()))
                        {
                            if (!timesTriggered.Equals(0))
                            {
                                waypoints.Reverse();
                            }
                            timesTriggered = 0;
                        }
                        else
                        {
                            if (!timesTriggered.Equals(1))
                            {
                                waypoints.Reverse();
                            }
                            timesTriggered = 1;
                        }
                    }
                    else
                    {
                        if (!timesTriggered.Equals(1))
                        {
                            waypoints.Reverse();
                        }
                        timesTriggered = 1;
                    }
                }
                triggered = true;


                m_Activated = true;
            }
        }

        public void ResetTrap()
        {
            Debug.Log("ResetTrap");
            curWaypointID = 0;
            m_Triggers[0].Activate(false);
            m_Triggers[1].Activate(false);
            m_Triggers[0].gameObject.SetActive(true);
            m_Triggers[1].gameObject.SetActive(true);

            // Every piece is un-broken and its collider turned off, so pieces only collide during
            // a run. Only triggers 0 and 1 are re-armed here.
            foreach (Transform t in waypoints.ToArray())
            {
                t.GetComponent<Animator>().SetBool("break", false);
                t.GetComponent<Collider2D>().enabled = false;
            }

            m_Activated = false;
            triggered = false;
        }

        IEnumerator TrapRow()
        {
            // The entry triggers stay hidden for the whole run. Each piece breaks m_Speed seconds
            // after the one before; with ten pieces and the default 0.3 s, the last breaks at 2.7
            // s and ResetTrap runs at 8 s.
            m_Triggers[0].gameObject.SetActive(false);
            m_Triggers[1].gameObject.SetActive(false);
            foreach (Transform t in waypoints.ToArray())
            {
                t.GetComponent<Animator>().SetBool("break", true);
                t.GetComponent<Collider2D>().enabled = true;
                curWaypointID++;
                yield return new WaitForSeconds(m_Speed);
                if (waypoints.Count == curWaypointID)
                {
                    yield return new WaitForSeconds(5f);
                    ResetTrap();
                }
            }
        }
    }
}

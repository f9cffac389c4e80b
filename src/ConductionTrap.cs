/*
 * Moves a ball object along the active children of a path object or, in row mode, switches those
 * children on one after another, once a trigger calls OnTriggerActivated. That call only raises
 * m_Activated. Update then either steps the ball every frame through ActivateTrap or starts the
 * TrapRow coroutine once. Both paths end in ResetTrap, which rewinds the waypoint index. For the
 * ball, ResetTrap also plays the "Destroy" animation and turns the whole trap off a second later
 * through Destroytrap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Trap of spinning lightning rays or blockers that chases the player on indicated route leads to death if run instead of jumping or other avoidance based actions
    /// </summary>
    public class ConductionTrap : Trap
    {
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private float m_MinDistanceToNextPoint = 0.5f;
        [SerializeField] private bool m_ActivateTrapRow;
        [SerializeField] private GameObject m_Ball;
        [SerializeField] private GameObject m_Path;

        [SerializeField] private bool m_Activated;
        [SerializeField] private bool m_ResetTrap;        
        [SerializeField] private List<Transform> waypoints;

        [SerializeField] private Vector3 ballIniPos;
        [SerializeField] private Animator m_BallAnimator;
        [SerializeField] private Transform curWaypoint;
        [SerializeField] private int curWaypointID;
        [SerializeField] private bool m_ActivateOnSecondTime;
        private int timesTriggered;

        private void Awake()
        {
            // Only children active when Awake runs become waypoints, appended in hierarchy order
            // to whatever the list already holds.
            foreach (Transform aRoute in m_Path.transform)
            {
                if(aRoute.gameObject.activeInHierarchy)
                    waypoints.Add(aRoute);
            }

            
        }

        private void Start()
        {
            curWaypoint = waypoints[curWaypointID];
            // Saved so Destroytrap can put the ball back where it started.
            ballIniPos = m_Ball.transform.position;
        }

        private void Update()
        {
            if (m_Activated)
            {
                if (m_ActivateTrapRow)
                {
                    // Cleared at once so the coroutine starts only once; the ball path keeps the
                    // flag set and runs every frame until it arrives.
                    m_Activated = false;
                    StartCoroutine("TrapRow");
                }
                else
                {
                    ActivateTrap();
                }
                
            }

            if (m_ResetTrap)
            {
                ResetTrap();
            }
        }

        public override void OnTriggerActivated(GameObject trigger)
        {
            base.OnTriggerActivated(trigger);
            // With this flag set, only every second trigger fires: the first call counts to 1 and
            // returns, and the next resets the count and goes on. ResetTrap turns the flag on, so
            // after a reset every activation needs two triggers.
            if (m_ActivateOnSecondTime)
            {
                if (timesTriggered < 1)
                {
                    timesTriggered++;
                    return;
                }
                else
                {
                    timesTriggered = 0;
                }
            }

            if (!m_ActivateTrapRow)
                m_Ball.SetActive(true);

            m_Activated = true;
        }

        private void ActivateTrap()
        {
            // Distances use x and y only. The target moves on once the ball is within
            // m_MinDistanceToNextPoint, so with the default 0.5 the ball turns before reaching
            // each middle waypoint; only the last must be reached within 0.2.
            if (Vector2.Distance(m_Ball.transform.position, curWaypoint.position) < m_MinDistanceToNextPoint)
            {
                if (waypoints.Count -1 == curWaypointID)
                {
                    if (Vector2.Distance(m_Ball.transform.position, curWaypoint.position) < 0.2f)
                    {
                        m_Activated = false;
                        m_Ball.transform.position = curWaypoint.position;
                        ResetTrap();
                    }
                }
                else
                {
                    curWaypointID++;
                    curWaypoint = waypoints[curWaypointID];
                }
            }
            // At speed 1 and 60 frames per second the ball moves about 0.017 units per frame.
            var move = m_Speed * Time.deltaTime;
            m_Ball.transform.position = Vector2.MoveTowards(m_Ball.transform.position, curWaypoint.position, move);
        }

        private void Destroytrap()
        {
            if (!m_ActivateTrapRow)
            {
                m_Ball.SetActive(false);
                m_Ball.transform.position = ballIniPos;

                this.gameObject.SetActive(false);
            }
        }

        private void ResetTrap()
        {
            m_ResetTrap= false;
            curWaypointID = 0;
            curWaypoint = waypoints[curWaypointID];
            m_ActivateOnSecondTime = true;
            if (!m_ActivateTrapRow)
            {
                m_BallAnimator.SetBool("Destroy", true);
                // Called by name after one second, so renaming Destroytrap stops it from running.
                Invoke("Destroytrap", 1f);
            }
            else
            {
                foreach (Transform t in waypoints)
                {
                    t.gameObject.SetActive(false);
                }
            }
        }

        IEnumerator TrapRow()
        {
            foreach (Transform t in waypoints)
            {
                t.gameObject.SetActive(true);
                // Counts pieces shown and relies on starting at 0, which ResetTrap restores. With
                // five waypoints the pieces appear from 0 to 1.2 s, and ResetTrap hides them all
                // at 2.5 s.
                curWaypointID++;
                yield return new WaitForSeconds(.3f);
                if(waypoints.Count == curWaypointID)
                {
                    yield return new WaitForSeconds(1f);
                    ResetTrap();
                }
            }
        }
    }
}

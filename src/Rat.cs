/*
 * Moves a rat along a path after the player first touches its trigger. It visits the active
 * children of a path object in order, then stops on the last one and hides. Awake gathers the
 * waypoints, Start places the rat on the first one, and Update steps it forward each frame while
 * it is active.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RalbeTec.SMC {
    public class Rat : MonoBehaviour {
        [SerializeField] private float m_Speed = 2f;

        [SerializeField] private GameObject m_Rat;
        [SerializeField] private Animator m_RatAnimator;

        [SerializeField] private GameObject m_Path;
        [SerializeField] private List<Transform> waypoints;
        [SerializeField] private Transform curWaypoint;
        [SerializeField] private int curWaypointID = 0;

        [SerializeField] private float m_MinDistanceToNextPoint = 0.5f;
        [SerializeField] private bool m_Activated;

        /// <summary>
        /// Adds the active children in hierarchy order to the end of the serialized list, so any
        /// entries set in the inspector come before them.
        /// </summary>
        private void Awake () {
            foreach (Transform child in m_Path.transform) {
                if (child.gameObject.activeInHierarchy) {
                    waypoints.Add (child);
                }
            }
        }

        void Start () {

            // Relies on Awake having filled the list; an empty list makes this index throw.
            curWaypoint = waypoints[curWaypointID];
            m_Rat.transform.position = curWaypoint.position;
        }

        void Update () {
            if (m_Activated) {
                ActivateRat ();
            }
        }

        void ActivateRat () {
            // Once the rat is within m_MinDistanceToNextPoint of its target, it moves on to the
            // next waypoint. At the last waypoint the extra check against 1 also passes whenever
            // the minimum distance is 1 or less, as with the default 0.5. The rat then snaps into
            // place, stops, and hides.
            if (Vector2.Distance (m_Rat.transform.position, curWaypoint.position) < m_MinDistanceToNextPoint) {
                if (waypoints.Count - 1 == curWaypointID) {
                    if (Vector2.Distance (m_Rat.transform.position, curWaypoint.position) < 1) {
                        m_Activated = false;
                        m_Rat.transform.position = curWaypoint.position;
                        DesableRat ();
                    }
                } else {
                    curWaypointID++;

                    curWaypoint = waypoints[curWaypointID];
                }
            }

            // The step is distance per second scaled by frame time. For example, speed 2 with a
            // 0.02 s frame moves 0.04 units, and MoveTowards never goes past the target.
            float step = m_Speed * Time.deltaTime;

            m_Rat.transform.up = curWaypoint.position - m_Rat.transform.position;
            m_Rat.transform.position = Vector2.MoveTowards (m_Rat.transform.position, curWaypoint.position, step);
        }

        void OnTriggerEnter2D (Collider2D coll) {
            // Only the first contact with the player matters; touches while the rat is moving are
            // ignored because m_Activated is already true.
            if (coll.tag == "Player" && !m_Activated) {
                m_Activated = true;
                m_RatAnimator.SetBool ("active", true);
            }
        }

        void DesableRat () {
            m_RatAnimator.SetBool ("hide", true);
        }
    }
}

/*
 * Every m_TimeRate seconds of fixed time, casts rays up, down, left and right from this object and
 * tracks the Collectible-tagged hits along each ray. Each pass first releases every hit remembered
 * from the previous pass with out-of-range actions. It then records the new hits with in-range
 * actions, run either on the hit's IProximity or on this component's virtual hooks. The four
 * direction lists are the only state carried between passes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace RalbeTec.SMC
{
    public class LineOfSight : MonoBehaviour
    {

        [SerializeField]
        private float m_SightDistance = 10f;
        [SerializeField]
        private LayerMask m_Mask;
        [SerializeField]
        private float m_TimeRate = 1f;
        [SerializeField]
        private bool m_OnRangeActivateHitObject;

        /// <summary>
        /// These lists hold the previous pass's hits for each direction; an entry is null when the
        /// collectible has no IProximity component.
        /// </summary>
        private List<IProximity> hitUpObject = new List<IProximity>();
        private List<IProximity> hitDownObject = new List<IProximity>();
        private List<IProximity> hitLeftObject = new List<IProximity>();
        private List<IProximity> hitRightObject = new List<IProximity>();

        /// <summary>
        /// This is the fixed-time deadline of the next pass. With a rate of 1 and Start at 2.0, the
        /// first pass runs on the first fixed step at or after 3.0; the next deadline counts from
        /// that step's time, so late steps push later passes back.
        /// </summary>
        private float timeToUpdate;

        // Use this for initialization
        void Start()
        {
            timeToUpdate = Time.fixedTime + m_TimeRate;
        }

        void FixedUpdate()
        {
            if (Time.fixedTime >= timeToUpdate)
            {
                CheckProximity();
                timeToUpdate = Time.fixedTime + m_TimeRate;
            }

        }

        /// <summary>
        /// The method is public, so a pass can be forced outside the timer; such a call does not
        /// move timeToUpdate.
        /// </summary>
        public void CheckProximity()
        {
            // Rays reach m_SightDistance; m_Mask and blocking objects also limit range.
            RaycastHit2D[] up = Physics2D.RaycastAll(gameObject.transform.position, Vector2.up, m_SightDistance, m_Mask);
            RaycastHit2D[] down = Physics2D.RaycastAll(gameObject.transform.position, Vector2.down, m_SightDistance, m_Mask);
            RaycastHit2D[] left = Physics2D.RaycastAll(gameObject.transform.position, Vector2.left, m_SightDistance, m_Mask);
            RaycastHit2D[] right = Physics2D.RaycastAll(gameObject.transform.position, Vector2.right, m_SightDistance, m_Mask);

            // Every previous hit is answered out of range, as hits are answered in range below: by
            // the object, or with the flag off or no IProximity by this component's own
            // OutOfRangeAction. Ones seen again below then get InRangeAction in the same pass.
            if (hitUpObject != null && hitUpObject.Count > 0)
            {
                // ToList iterates a copy, so removing from the original list inside the loop does
                // not throw.
                foreach (IProximity item in hitUpObject.ToList())
                {
                    if (m_OnRangeActivateHitObject && item != null)
                    {
                        item.OutOfRangeAction();
                    }
                    else
                    {
                        OutOfRangeAction();
                    }
                    // Remove drops the first matching entry, so duplicates and nulls go one per
                    // iteration and the list ends empty.
                    hitUpObject.Remove(item);
                }
            }

            if (hitDownObject != null && hitDownObject.Count > 0)
            {
                foreach (IProximity item in hitDownObject.ToList())
                {
                    if (m_OnRangeActivateHitObject && item != null)
                    {
                        item.OutOfRangeAction();
                    }
                    else
                    {
                        OutOfRangeAction();
                    }
                    hitDownObject.Remove(item);
                }
            }

            if (hitLeftObject != null && hitLeftObject.Count > 0)
            {
                foreach (IProximity item in hitLeftObject.ToList())
                {
                    if (m_OnRangeActivateHitObject && item != null)
                    {
                        item.OutOfRangeAction();
                    }
                    else
                    {
                        OutOfRangeAction();
                    }
                    hitLeftObject.Remove(item);
                }
            }

            if (hitRightObject != null && hitRightObject.Count > 0)
            {
                foreach (IProximity item in hitRightObject.ToList())
                {
                    if (m_OnRangeActivateHitObject && item != null)
                    {
                        item.OutOfRangeAction();
                    }
                    else
                    {
                        OutOfRangeAction();
                    }
                    hitRightObject.Remove(item);
                }
            }

            // RaycastAll results are ordered by distance, so the loop walks outward and stops at
            // the first non-Collectible hit; anything behind that hit is not tracked.
            if (up.Length > 0)
            {
                foreach (RaycastHit2D hit in up)
                {
                    if (hit.collider.tag == "Collectible")
                    {
                        // GetComponent yields null without an IProximity. The null is still
                        // stored, so the next pass answers it with this component's
                        // OutOfRangeAction.
                        IProximity detection = hit.collider.gameObject.GetComponent<IProximity>();
                        if (hitUpObject != null)
                        {
                            hitUpObject.Add(detection);
                            // Any hit without an IProximity, or every hit when the flag is off,
                            // calls this component's InRangeAction once per hit.
                            if (m_OnRangeActivateHitObject && detection != null)
                            {
                                detection.InRangeAction();
                            }
                            else
                            {
                                InRangeAction();
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }


            // Down, left and right repeat the up logic with their own lists.
            if (down.Length > 0)
            {
                foreach (RaycastHit2D hit in down)
                {
                    if (hit.collider.tag == "Collectible")
                    {
                        IProximity detection = hit.collider.gameObject.GetComponent<IProximity>();
                        if (hitDownObject != null)
                        {
                            hitDownObject.Add(detection);
                            if (m_OnRangeActivateHitObject && detection != null)
                            {
                                detection.InRangeAction();
                            }
                            else
                            {
                                InRangeAction();
                            }
                        }

                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (left.Length > 0)
            {
                foreach (RaycastHit2D hit in left)
                {
                    if (hit.collider.tag == "Collectible")
                    {
                        IProximity detection = hit.collider.gameObject.GetComponent<IProximity>();
                        if (hitLeftObject != null)
                        {
                            hitLeftObject.Add(detection);
                            if (m_OnRangeActivateHitObject && detection != null)
                            {
                                detection.InRangeAction();
                            }
                            else
                            {
                                InRangeAction();
                            }
                        }

                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (right.Length > 0)
            {
                foreach (RaycastHit2D hit in right)
                {
                    if (hit.collider.tag == "Collectible")
                    {
                        IProximity detection = hit.collider.gameObject.GetComponent<IProximity>();
                        if (hitRightObject != null)
                        {
                            hitRightObject.Add(detection);
                            if (m_OnRangeActivateHitObject && detection != null)
                            {
                                detection.InRangeAction();
                            }
                            else
                            {
                                InRangeAction();
                            }
                        }

                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This hook is called once per qualifying hit, so several collectibles in one pass call it
        /// several times.
        /// </summary>
        protected virtual void InRangeAction()
        {
        }

        /// <summary>
        /// This hook is called once per remembered hit at the start of each pass, before that
        /// pass's in-range calls.
        /// </summary>
        protected virtual void OutOfRangeAction()
        {
        }
    }
}

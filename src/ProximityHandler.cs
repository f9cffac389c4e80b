/*
 * Once per second of fixed time, measures the distance from the player to this object. It calls
 * the virtual InRangeAction when the distance is under m_SightDistance and OutOfRangeAction
 * otherwise, on every pass rather than only on change.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class ProximityHandler : MonoBehaviour
    {
        [SerializeField]
        private float m_SightDistance = 10f;
        private float timeRate = 1f;
        private float timeToUpdate;

        private float curPlayerDistance;
        private Vector2 playerDirection;

        void Start()
        {
            timeToUpdate = Time.fixedTime + timeRate;
        }

        void FixedUpdate()
        {
            if (Time.fixedTime >= timeToUpdate)
            {
                CheckProximity();
                timeToUpdate = Time.fixedTime + timeRate;
            }

        }

        private void CheckProximity()
        {
            curPlayerDistance = Vector2.Distance(Singleton<Player>.Instance.transform.position, gameObject.transform.position);

            // The comparison is strict: at exactly 10 units with the default distance,
            // OutOfRangeAction runs.
            if (curPlayerDistance < m_SightDistance)
            {
                InRangeAction();
            }
            else
            {
                OutOfRangeAction();
            }
        }

        protected virtual void InRangeAction()
        {

        }

        protected virtual void OutOfRangeAction()
        {

        }
    }
}

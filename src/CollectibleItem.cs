/*
 * Deactivates its own GameObject when a Player-tagged collider enters; subclasses override
 * CollectItem to change this.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class CollectibleItem : MonoBehaviour
    {

        void OnTriggerEnter2D(Collider2D coll)
        {
            if(coll.tag == "Player")
            {
                CollectItem();
            }
        }

        protected virtual void CollectItem()
        {
            gameObject.SetActive(false);
        }
    }
}

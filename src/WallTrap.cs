/*
 * Kills the player on entering this trigger, unless the player is already dead, using the
 * inspector's death type and the parent object's name. A Fall death also passes this trap's
 * position to Fall, and type None only logs an error.
 */
using Cinemachine;
using UnityEngine;


namespace RalbeTec.SMC
{
    /// <summary>
    /// Can Kill player just by passing by
    /// </summary>
	public class WallTrap : MonoBehaviour
	{
        [SerializeField] private DeathType m_DeathType;

        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.gameObject.tag == "Player" && !Player.Instance.Dead)
            {
                if (m_DeathType != DeathType.None)
                {
                    Player.Instance.Die(m_DeathType, transform.parent.gameObject.name, 1f);
                    if(m_DeathType == DeathType.Fall)
                    {
                        Player.Instance.Fall(transform.position);
                    }
                }

                else
                {
                    Debug.LogError("Choose a Death Type!");
                }
            }
        }
    }
}

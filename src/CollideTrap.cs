/*
 * Kills the player when a body tagged "Player" hits this trap, passing the trap's death type, and
 * for Fall also moves the player onto the trap.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class CollideTrap : MonoBehaviour
    {
        [SerializeField]
        private DeathType m_DeathType;

        void OnCollisionEnter2D(Collision2D coll)
        {
            if (coll.gameObject.tag == "Player")
            {
                if (!Singleton<Player>.Instance.Dead)
                {
                    if (m_DeathType != DeathType.None)
                    {
                        // The parent object's name is passed along, so the trap must have a parent
                        // transform. The Dead check above keeps a second hit from killing the
                        // player again.
                        Singleton<Player>.Instance.Die(m_DeathType, transform.parent.gameObject.name, 1);

                        if(m_DeathType == DeathType.Fall)
                        {
                            // The player is moved after Die has run.
                            Singleton<Player>.Instance.transform.position = transform.position;
                        }
                    }
                    else
                    {
                        // With None the player is not harmed, and only the error is logged.
                        Debug.LogError("Choose a Death Type!");
                    }
                }
            }
        }
    }

}

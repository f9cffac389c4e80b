/*
 * Resolves a collision between the Pentagon body and a living player. Without a shield, clip 0
 * plays and the player dies. With a shield, clip 1 plays and the linked Pentagon is put on
 * cooldown and sent back toward its lair. audioClips needs at least two entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Classe PentagonCollider que gere colisões com o player e o collider do pentagon.
    /// </summary>
    public class PentagonCollider : MonoBehaviour
    {
        [SerializeField]
        private Pentagon m_pentagon;

        [SerializeField]
        private List<AudioClip> audioClips;
        private void OnCollisionEnter2D(Collision2D coll)
        {
            if (coll.gameObject.tag == "Player" && !Singleton<Player>.Instance.Dead)
            {
                Debug.Log("player");

                if (!Singleton<Player>.Instance.ShieldOn)
                {
                    Debug.Log("dead");
                    Singleton<Player>.Instance.playSound.PlayClip(audioClips[0]);
                    Singleton<Player>.Instance.Die(DeathType.Shot, transform.root.gameObject.name, 1f);
                }

                else
                {
                    // BeginToGoBack makes GoBackToLair pick the previous waypoint on its first
                    // step, and GoToDefaultState sets the behaviour.
                    m_pentagon.AttackCoolDown = true;
                    Debug.Log("blocking");
                    Singleton<Player>.Instance.playSound.PlayClip(audioClips[1]);
                    m_pentagon.isAttacking = false;
                    m_pentagon.IsGoingBackToLair = true;
                    m_pentagon.BeginToGoBack = true;
                    m_pentagon.GoToDefaultState();
                }
            }
        }
    }
}

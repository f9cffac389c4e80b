/*
 * Turret enemy that fires a Bullet toward the player while the player is within m_SightDistance.
 * Update adds up time while the player is in range and calls Shoot once the total passes
 * m_ShootRate. Shoot fires, and resets the timer, only when its ray reaches the player.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class Enemy : MonoBehaviour
    {

        [SerializeField]
        private Transform m_HidePosition;
        [SerializeField]
        private Transform m_BulletSpawnPoint;
        
        /// <summary>
        /// A frequencia de disparos 
        /// </summary>
        [SerializeField]
        private float m_ShootRate = 2f;

        [SerializeField]
        private float m_SightDistance = 10f;

        [SerializeField]
        private GameObject m_Bullet;

        private float curPlayerDistance;

        private Vector2 playerDirection;

        [SerializeField]
        private float coolDown;

        void Start() { }

        void Update()
        {
            curPlayerDistance = Vector2.Distance(Singleton<Player>.Instance.transform.position, transform.position);
            // Aimed from the spawn point, so the ray and the bullet both start where the bullet
            // appears.
            playerDirection = Singleton<Player>.Instance.gameObject.transform.position - m_BulletSpawnPoint.position;
            if(curPlayerDistance < m_SightDistance)
            {
                // The timer is not reset when the player leaves range.
                coolDown += Time.deltaTime;
                if (coolDown > m_ShootRate)
                {
                    Shoot();
                }
            }

          
        }
     
       private void Shoot()
        {
            Debug.DrawRay(m_BulletSpawnPoint.position, playerDirection, Color.red);
            // Layer mask 1 selects layer 0 only. If the shot is blocked, coolDown stays above
            // m_ShootRate and Shoot tries again next frame.
            RaycastHit2D raycast = Physics2D.Raycast(m_BulletSpawnPoint.position, playerDirection, m_SightDistance, 1);
            if (raycast)
            {

                Debug.DrawRay(m_BulletSpawnPoint.position, playerDirection, Color.red);
                if (raycast.transform.GetComponent<Player>() != null)
                {
                    GameObject bullet = Instantiate(m_Bullet, m_BulletSpawnPoint.position, Quaternion.identity);
                    bullet.GetComponent<Bullet>().GoTo(playerDirection);
                    coolDown = 0;
                }
            }
        }
    }
}

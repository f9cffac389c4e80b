using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Flies the way Enemy sends it at its data's speed; touching the player applies its effect,
    /// and any hit removes it.
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        [SerializeField]
        private BulletData m_BulletData;
        [SerializeField]
        private BulletType m_BulletType;

        private Vector2 direction;

        public void GoTo(Vector2 target)
        {
            direction = target.normalized;
        }

        void Update()
        {
            transform.position = (Vector2)transform.position + direction * m_BulletData.BulletSpeed * Time.deltaTime;
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.tag == "Player")
            {
                Singleton<Player>.Instance.ApplyBulletEffect(m_BulletType, gameObject.name);
            }
            Destroy(gameObject);
        }
    }
}

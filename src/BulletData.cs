using UnityEngine;

namespace RalbeTec.SMC
{
    /// <summary>
    /// Basic data on bullets.
    /// </summary>
    public class BulletData : ScriptableObject
    {
        public GameObject BulletPrefab;
        public float BulletSpeed;
    }
}

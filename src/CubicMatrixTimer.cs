/*
 * TimeOut kills the player through Player.Die with the explode death type.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
    public class CubicMatrixTimer : MonoBehaviour
    {
        public void TimeOut()
        {
            Singleton<Player>.Instance.Die(DeathType.Explode, "TimeBomb", 1f);
        }
    }
}

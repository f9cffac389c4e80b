using Cinemachine;
using UnityEngine;


namespace RalbeTec.SMC
{
    /// <summary>
    /// Falshing floor that breaks on player contact into multiple rocks that falls into the abyss 
    /// </summary>
	public class FakeFloor : MonoBehaviour
	{
		[SerializeField] private Animator m_Anim;
        private void OnTriggerEnter2D(Collider2D coll)
        {
            // The check on Dead keeps a floor from starting to fall after the player has already
            // died.
            if (coll.gameObject.tag == "Player" && !Player.Instance.Dead)
            {
                m_Anim.SetBool("Fall", true);
            }
           
        }
    }
}

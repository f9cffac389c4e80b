/*
 * When the player's collider enters the trigger, the player falls at the portal's position and the
 * next level is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RalbeTec.SMC
{
	public class Portal : SpawnableObj {
	
		void OnTriggerEnter2D(Collider2D coll)
		{
	        if(coll.tag == "Player")
	        {
	            Singleton<Player>.Instance.Fall(transform.position);
	            Singleton<SceneLoadManager>.Instance.LoadNextLevel();
	        }
		}
	}
}

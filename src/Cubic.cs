/*
 * Collects a cubic once. It adds it to the current level saver if one exists, plays the Collected
 * animation, and deactivates the parent object 0.2 seconds later.
 */
using UnityEngine;

namespace RalbeTec.SMC{
	public class Cubic : CollectibleItem {
	    [SerializeField]
	    private Animator m_Anim;
	    private bool isCollected = false;
		
	    protected override void CollectItem()
	    {
	        // The flag makes any repeat collection during the 0.2 second delay count only once.
	        if(!isCollected)
	        {
	            isCollected = true;
	            if(Singleton<GameManager>.Instance.CurLevelSaver != null)
	            {
	                Singleton<GameManager>.Instance.CurLevelSaver.AddCubic();
	            }
	            m_Anim.SetTrigger("Collected");
	            Invoke("DisableObject", 0.2f);
	        }
	    }
	
	    private void DisableObject()
	    {
	        gameObject.transform.parent.gameObject.SetActive(false);
	    }
	}
}

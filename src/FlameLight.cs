/*
 * On collection it plays a sound and recharges the linked Luminous shadow masks. After 0.3 seconds
 * it hides the object unless the light is marked as fixed.
 */
using System.Collections;
using UnityEngine;

namespace RalbeTec.SMC{
	public class FlameLight : CollectibleItem {
	    [SerializeField]
	    private PlaySound m_PlaySound;
	    [SerializeField]
	    private AudioClip m_AudioClip;
	    [SerializeField]
	    private Luminous m_Luminous;
	    [SerializeField]
	    private bool m_FixedLight;
	
	    protected override void CollectItem(){
	        StartCoroutine("HideItem");
	    }
	
	    private IEnumerator HideItem()
	    {
	        m_PlaySound.PlayClip(m_AudioClip);
	        // This resets the mask scales that the Luminous keeps shrinking each frame, which
	        // restores the light's reach.
	        m_Luminous.RechargeLight();
	        yield return new WaitForSeconds(0.3f);
	        if(!m_FixedLight)
	        {
	            gameObject.SetActive(false);
	        }
	    }
	}
}

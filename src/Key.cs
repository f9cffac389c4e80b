/*
 * Collecting a key plays a sound, adds the key's number to the game data's HasDoorKeys, and
 * deactivates the key after 0.3 seconds.
 */
using System.Collections;
using UnityEngine;

namespace RalbeTec.SMC{
	public class Key : CollectibleItem {
	    [SerializeField]
	    private PlaySound playSound;
	    [SerializeField]
	    private AudioClip audioClip;
	    [SerializeField]
	    private int number;
	
	    protected override void CollectItem(){
	        StartCoroutine("HideKey");
	    }
	
	    private IEnumerator HideKey()
	    {
	        playSound.PlayClip(audioClip);
	        // The number is recorded before the delay, so the key counts as held while its sound
	        // is still playing.
	        Singleton<GameManager>.Instance.GameData.HasDoorKeys.Add(number);
	        yield return new WaitForSeconds(0.3f);
	        gameObject.SetActive(false);
	    }
	}
}

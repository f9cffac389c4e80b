/*
 * Turns its animator's "Active" on when first activated. On deactivation it clears the flag and
 * hides the first two listed triggers; with loop set, the animation keeps running after
 * deactivation.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;


namespace RalbeTec.SMC
{
    /// <summary>
    /// Can Kill player just by passing by
    /// </summary>
	public class OneSideWallTrap : Trap
	{
		Animator anim;
		[SerializeField] bool active;
		[SerializeField] bool loop;
		[SerializeField] List<GameObject> triggers;
		private void Awake()
		{
			anim = gameObject.GetComponent<Animator>();
        }

		public override void OnTriggerActivated(GameObject trigger)
		{
            base.OnTriggerActivated(trigger);
			// The flag keeps repeated activations from setting the animator again.
			if (!active)
			{
				active = true;
				anim.SetBool("Active", true);
			}
		}

		public override void OnTriggerDeactivated(GameObject trigger)
		{
			base.OnTriggerDeactivated(trigger);

			active = false;
            if (triggers != null && triggers.Count > 1)
            {
                triggers[0].SetActive(false);
                triggers[1].SetActive(false);
            }
            if (!loop)
			{
				anim.SetBool("Active", false);
			}
		}
    }
}

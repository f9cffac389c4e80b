/*
 * Slides and shrinks an object toward a hide point while its trigger is off, and restores it while
 * the trigger is on. The BoxCollider2D shrinks with it. Start stores the initial position as the
 * show target and then runs the deactivate path, so the object begins hidden unless isHiding was
 * serialized true. Show and Hide each stop the other coroutine by name, so a reversal
 * mid-animation continues from the current scale and position.
 */
using UnityEngine;
using System.Collections;

namespace RalbeTec.SMC
{
	public class HideOnTrigger : TriggerableObject
	{
	    public bool Active;
	    [SerializeField]
	    private float hideTime = 1;
	    [SerializeField]
	    private Vector2 showScale = new Vector2(1,1);
	    [SerializeField]
	    private Vector2 hideScale = new Vector2(1,0);
	    [SerializeField]
	    private Transform m_HidePosition;
	    [SerializeField]
	    private bool isHiding;
	    
	
	    private Vector2 iniPosition;
	    private BoxCollider2D coll;
	
		void Start()
		{
	        iniPosition = transform.position;
	        coll = gameObject.GetComponent<BoxCollider2D>();
	        // The position has to be stored before this call, because Hide moves the object toward
	        // m_HidePosition.
	        OnTriggerDeactivated(gameObject);
		}
	
	    public override void OnTriggerActivated(GameObject trigger)
	    {
	        Active = true;
	        if(isHiding)
	        {
	            StartCoroutine("Show");
	        }
	    }
	    public override void OnTriggerDeactivated(GameObject trigger)
	    {
	        Active = false;
	        if(!isHiding)
	        {
	            StartCoroutine("Hide");
	        }
	    }
	
	    private IEnumerator Hide()
	    {
	        isHiding = true;
	        StopCoroutine("Show");
	        float currentTime = 0;
	        // The step is computed once from the starting distance; for example, going from scale
	        // (1,1) to (1,0) with hideTime 1 gives a step of 1, so each frame lerps by deltaTime.
	        float step = Vector2.Distance(transform.localScale, hideScale) / hideTime;
	        while(currentTime < hideTime)
	        {
	            // Lerping by a per-frame fraction approaches the target without reaching it, so
	            // scale and position are snapped to their targets after the loop.
	            transform.localScale = Vector2.Lerp(transform.localScale, hideScale, step * Time.deltaTime);
	            transform.position = Vector2.Lerp(transform.position, m_HidePosition.position, step * Time.deltaTime);
	            coll.size = Vector2.Lerp(coll.size, Vector2.zero, step * Time.deltaTime);
	            currentTime += Time.deltaTime;
	            yield return null;
	        }
	        transform.localScale = hideScale;
	        transform.position = m_HidePosition.position;
	    }
	
	    private IEnumerator Show()
	    {
	        isHiding = false;
	        StopCoroutine("Hide");
	        float currentTime = 0;
	        float step = Vector2.Distance(transform.localScale, showScale) / hideTime;
	        while(currentTime < hideTime)
	        {
	            transform.localScale = Vector2.Lerp(transform.localScale, showScale, step * Time.deltaTime);
	            transform.position = Vector2.Lerp(transform.position, iniPosition, step * Time.deltaTime);
	            // The collider grows back to a fixed 1.4 by 0.9 size and is not snapped after the
	            // loop.
	            coll.size = Vector2.Lerp(coll.size, new Vector2(1.4f, 0.9f), step * Time.deltaTime);
	            currentTime += Time.deltaTime;
	            yield return null;
	        }
	        transform.localScale = showScale;
	        transform.position = iniPosition;
	    }
	}
}

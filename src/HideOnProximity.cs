/*
 * Toggles an Animator's Hide flag when the object is reported in or out of range, and at start
 * sets the first state from m_StartOn.
 */
using UnityEngine;

namespace RalbeTec.SMC
{
	public class HideOnProximity : MonoBehaviour, IProximity
	{
	    [SerializeField]
	    private bool m_StartOn;
	    [SerializeField]
	    private bool isHiding;
	    private Vector2 iniPosition;
	    private BoxCollider2D coll;
	    private Animator anim;
	
		void Start()
		{
	        anim = gameObject.GetComponent<Animator>();
	        // If the serialized isHiding value already matches the chosen start state, the guards
	        // below leave the Animator untouched.
	        if(!m_StartOn)
	        {
	            OutOfRangeAction(  );
	        }
	        else
	        {
	            InRangeAction();
	        }
		}

	    public void InRangeAction()
	    {
	        // The isHiding guard stops the same bool from being sent again, so repeated in-range
	        // calls do nothing.
	        if(isHiding)
	        {
	            anim.SetBool("Hide", false);
	            isHiding = false;
	        }
	    }
	    public void OutOfRangeAction()
	    {
	        if(!isHiding)
	        {
	            anim.SetBool("Hide", true);
	            isHiding = true;
	        }
	    }
	
	    public GameObject GetGameObject()
	    {
	        if(gameObject != null)
	        {
	            return gameObject;
	        }
	        return null;
	    }
	}
}

/*
 * Moves a light that becomes active once the player is within 2 units. While active it follows the
 * player and can be steered by zoom axes, the mouse or a mobile joystick, but only when it is
 * within 7 units of the player. Each active frame it shrinks three shadow mask transforms toward
 * zero, and RechargeLight resets them to larger scales. The mask list needs at least three
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RalbeTec.SMC
{
	public class Luminous : MonoBehaviour
	{
	    [SerializeField]
	    private bool m_Active = false;               
	    [SerializeField]
	    private List<Transform> m_ShadowMasks;
	    private float speed = 1;
	    [SerializeField]
	    private float m_DistanceFromPlayer = 1.5f;
	    private float curDistanceFromPlayer = Mathf.Infinity;
	    private Vector2 controllerInput;
	    [SerializeField]
	    private float m_ShadowSpeed = 0.1f; 
	    
	
		void Update()
		{
	        curDistanceFromPlayer = Vector2.Distance(gameObject.transform.position, Singleton<Player>.Instance.transform.position);
	
	        // Activation only goes one way, since nothing here sets m_Active back to false.
	        if(curDistanceFromPlayer < 2)
	        {
	            m_Active = true;
	        }
	
	        if(m_Active)
	        {
	            // Only mask 0's x scale is checked, so once it drops below 1 all three masks stop
	            // shrinking. With a speed of 0.1 at 60 fps, each frame removes about 0.17 percent
	            // of the remaining scale.
	            if(m_ShadowMasks[0].localScale.x >= 1)
	            {
	                m_ShadowMasks[0].localScale = Vector3.Lerp(m_ShadowMasks[0].localScale, Vector3.zero, m_ShadowSpeed * Time.deltaTime);
	                m_ShadowMasks[1].localScale = Vector3.Lerp(m_ShadowMasks[1].localScale, Vector3.zero, m_ShadowSpeed * Time.deltaTime);
	                m_ShadowMasks[2].localScale = Vector3.Lerp(m_ShadowMasks[2].localScale, Vector3.zero, m_ShadowSpeed * Time.deltaTime);
	            }
	
	            if(Singleton<Player>.Instance.EnableJoystickMobile == false)
	            {
	                if(Input.GetAxisRaw("VerticalZoom") != 0 || Input.GetAxisRaw("HorizontalZoom") != 0)
	                {
	                    if(curDistanceFromPlayer < 7)
	                    {
	                        // The vertical axis is negated. The light moves at 7 units per second
	                        // toward a point one axis step away from where it is.
	                        gameObject.transform.position = Vector2.MoveTowards(gameObject.transform.position, gameObject.transform.position + new Vector3(Input.GetAxisRaw("HorizontalZoom"), Input.GetAxisRaw("VerticalZoom") * -1, 1), 7 * Time.deltaTime);
	                    }
	                }
	                else
	                {
	                    if(curDistanceFromPlayer < 7)
	                    {
	                        // Mouse steering is used only when neither zoom axis has input.
	                        Vector3 mousePosWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	                        controllerInput = new Vector2(mousePosWorld.x, mousePosWorld.y);
	                        gameObject.transform.position = Vector2.MoveTowards(gameObject.transform.position, new Vector3(controllerInput.x, controllerInput.y, 1), 7 * Time.deltaTime);
	                    }
	                }
	            }
	            else
	            {
	                if(curDistanceFromPlayer < 7)
	                {
	                    gameObject.transform.position = Vector2.MoveTowards(gameObject.transform.position, gameObject.transform.position + new Vector3(Singleton<Player>.Instance.rightJoystick.Horizontal, Singleton<Player>.Instance.rightJoystick.Vertical, 1), 7 * Time.deltaTime);
	                }
	            }
	
	            // The pull speed grows with distance; with speed 1 at 3 units away, the light
	            // closes 3 units per second until it is back within m_DistanceFromPlayer.
	            if(curDistanceFromPlayer > m_DistanceFromPlayer)
	            {
	                gameObject.transform.position = Vector2.MoveTowards(gameObject.transform.position, Singleton<Player>.Instance.transform.position, speed * curDistanceFromPlayer * Time.deltaTime);
	            }
	        }
	
		}
	 
		public void RechargeLight()
		{
	        // The masks restart at scales 2, 1 and 0.5. This puts mask 0 above the threshold of 1,
	        // so shrinking resumes in Update.
	        m_ShadowMasks[0].localScale = new Vector3(2,2,1);
	        m_ShadowMasks[1].localScale = Vector3.one;
	        m_ShadowMasks[2].localScale = new Vector3(0.5f, 0.5f, 1);
		}
	}
}

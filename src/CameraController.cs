/*
 * Switches between Cinemachine virtual cameras by changing their priorities, sets the zoom-in
 * camera's orthographic size from an input amount, and owns the background music source. On start
 * it reads the current game mode from the game manager to choose the relaxing or the cave track.
 * Zoom changes only take effect while the maze controller reports that the player is in the maze.
 */
using UnityEngine;
using Cinemachine;

namespace RalbeTec.SMC{
	public class CameraController : Singleton<CameraController> {
	    [SerializeField]
	    private float m_CamZoomSpeed = 3;
	    [SerializeField]
	    private CinemachineVirtualCamera m_ZoomIn;
	    [SerializeField]
	    private CinemachineVirtualCamera m_ZoomOut;
	    [SerializeField]
	    private CinemachineVirtualCamera m_CubicMatrixCam;
	    [SerializeField]
	    private AudioSource m_AudioSource;
	    [SerializeField]
	    private AudioClip m_RelaxingMusic;
	    [SerializeField]
	    private AudioClip m_CaveMusic;
	
	    void Start()
	    {
	        GameMode curGameMode = Singleton<GameManager>.Instance.CurGameMode;
	        if(curGameMode == GameMode.Realixing)
	            ChangeMusic(m_RelaxingMusic);
	        else
	            ChangeMusic(m_CaveMusic);
	    }
	
		public void ZoomIN(bool enableZoom)
		{
	        if(Singleton<MazeController>.Instance.InMaze)
	        {
	            // Toggling between 9 and 10 decides whether the zoom-out camera gives way to
	            // another virtual camera of higher priority.
	            m_ZoomOut.Priority = enableZoom ? 9 : 10;
	        }
		}
	
		public void ZoomControll(float amount)
		{
	        if(Singleton<MazeController>.Instance.InMaze && !Singleton<GameManager>.Instance.inCubicMatrixRoom && Singleton<GameManager>.Instance.CurLevelSaver != null)
	        {
	            // The step is scaled by frame time and speed and then clamped to 6..10; for
	            // example size 8, amount 1, deltaTime 0.02 and speed 3 give 8.06.
	            m_ZoomIn.m_Lens.OrthographicSize = Mathf.Clamp(Camera.main.orthographicSize + amount * Time.deltaTime * m_CamZoomSpeed, 6, 10);
	        }
		}
	
	    public void EnableCubicMatrixCamera()
	    {
	        m_CubicMatrixCam.enabled = true;
	        // Priority 11 puts this camera above the 9 or 10 that the zoom-out camera uses.
	        m_CubicMatrixCam.Priority = 11;
	
	    }
	
	    public void ChangeMusic(AudioClip clip)
	    {
	        m_AudioSource.clip = clip;
	        // Assigning the clip and calling Play starts the new track from its beginning.
	        m_AudioSource.Play();
	    }
	
	    public void StopMusic()
	    {
	        m_AudioSource.Stop();
	    }
	}
}

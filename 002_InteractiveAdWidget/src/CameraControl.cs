/*
 * Drives the race camera: an intro zoom that animates a tk2dCamera from a spawn-relative start,
 * per-frame smoothing toward the player's follow point, and race music and sound effects. Start
 * sets the resolution scale and starting zoom, then schedules Zoom as a repeating invoke that
 * cancels itself at its target. ZoomIn reuses Zoom in the other direction. Update waits for a
 * target from the PlayerSpawnComplete message or SetTargetAndFollow and is held off during the
 * intro zoom-out. Messenger messages switch the component on and off, and a static track index
 * rotates music across instances.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
	private enum _ZoomType {None=0 , ZoomIn = 1, ZoomOut = 2}
	
	private static int _TRACK_INDEX = 0;
	/// <summary>
	/// Track names are joined to the RaceMusic folder to form a Resources path; the index is
	/// static, so rotation carries over between instances.
	/// </summary>
	private static string[] _TRACKS = new string[]{
		"Funk Hustle by Andy Doran",
		"Give Our Dreams Their Wings To Fly by Tim McMorris",
		"Hey! by Andy Doran",
		"On Top of the World by Tim McMorris",
		"Rush by Dmitry Lifshitz"
	};
	private static string _RESOURCE_FOLDER = "RaceMusic";
	
	private static string _TRACK_RESOURCE_PATH {
		get {
			return string.Format("{0}/{1}", _RESOURCE_FOLDER, _TRACKS[_TRACK_INDEX]);
		}
	}
	public static CameraControl instance;
	public float m_SmoothTime	= 0.3f;
	public Transform m_Target;
	public Transform m_ThisTransform;
	public Transform m_FollowTransform;
    private Vector2 velocity;
    
    private Vector3 m_Pos;
    private Vector3 m_CurrentPostion;
    private Vector3 m_PreviousPosition;
    public float m_CameraMoveThreshold;
    private bool m_bPlayerSpawned = false;
    private bool m_Update = false;
    public float m_fCameraVelocity;
    public float m_ScaleOfWorld;
    public Transform m_Plane;
    public GameObject m_LastSpawnPoint;
    
    AudioSource _AudioSourceComponent;
    
    /// <summary>
    /// Start raises _MinZoomScale and _DefaultZoomScale on dense high-resolution screens; the intro
    /// runs from _MinZoomScale down to _DefaultZoomScale.
    /// </summary>
    private float _CurrentZoomScale = 1.0f;
    private float _DefaultZoomScale = 1.0f;
    private float _MinZoomScale = 2.0f;
    private float _ZoomXFactor = 0.4f;
    private _ZoomType _ZoomStatus = _ZoomType.None;

	void Awake()
	{
		instance = this;
        Messenger.AddListener<GameObject>("StopCamera",StopCamera);
        Messenger.AddListener<GameObject>("PlayerSpawnComplete",PlayerSpawnComplete);
        Messenger.AddListener<GameObject>("EnableCamera",EnableCamera);
	}
	
	void Start()
	{
	    m_ThisTransform = transform;
	    tk2dCamera.Instance.resolutionOverride = new tk2dCameraResolutionOverride[1];
	    tk2dCamera.Instance.resolutionOverride[0] = new tk2dCameraResolutionOverride();
	    tk2dCamera.Instance.resolutionOverride[0].width = Screen.width;
	    tk2dCamera.Instance.resolutionOverride[0].height = Screen.height;
	
	   // Height bands pick the scale, e.g. a 720-pixel-high screen gets 0.5; below 320 no scale is
	   // assigned.
	   if (Screen.height >= 320 && Screen.height < 480){
           tk2dCamera.Instance.resolutionOverride[0].scale = (0.3f);
       }
       else if (Screen.height >= 480 && Screen.height < 600){
           tk2dCamera.Instance.resolutionOverride[0].scale = (0.4f);
       }
       else if (Screen.height >= 600 && Screen.height < 1000){
           tk2dCamera.Instance.resolutionOverride[0].scale = (0.5f);
       }
       else if (Screen.height >= 1000 && Screen.height < 1200){
           tk2dCamera.Instance.resolutionOverride[0].scale = (0.7f);
       }
       else if (Screen.height >= 1200)
       {
           tk2dCamera.Instance.resolutionOverride[0].scale = (1.0f);
       }
	
	    #region Resolution Scale Factor
	    // Both conditions are needed: 1080 high at 460 dpi gives start 3 and end 1.5, while 1080
	    // high at 400 dpi keeps 2 and 1.
	    if (Screen.height > 768 && Screen.dpi > 440)
	    {
	        _MinZoomScale = 3;
	        _DefaultZoomScale = 1.5f;
	        _CurrentZoomScale = 1.5f;
	    }
	    #endregion
		
		tk2dCamera.Instance.transform.position = new Vector3(m_LastSpawnPoint.transform.position.x-225,m_LastSpawnPoint.transform.position.y-177, tk2dCamera.Instance.transform.position.z);
		tk2dCamera.Instance.ZoomFactor = _MinZoomScale;
		_CurrentZoomScale = _MinZoomScale;
		_ZoomStatus = _ZoomType.ZoomOut;
		tk2dCamera.Instance.transform.position = new Vector3(tk2dCamera.Instance.transform.position.x, tk2dCamera.Instance.transform.position.y - 10, tk2dCamera.Instance.transform.position.z);
        tk2dCamera.Instance.UpdateCameraMatrix();


		_AudioSourceComponent = GetComponent<AudioSource>();
		if (GameManager.Instance.m_bMusicOn)
		{
		    _AudioSourceComponent.Stop();
		}
		
  		// Zoom first runs after 1 second, then every 0.02 seconds until it cancels itself.
  		InvokeRepeating("Zoom",1.0f,0.02F);
		
	}
	
	void Zoom()
	{		
        // Spawn positions 0 to 3 set the x pan per tick; any other value keeps the previous one,
        // 0.4 at first.
        switch (AIManager.instance.m_iPlayerSpawnPosition)
            {
                //1st
                case 0 :
                    _ZoomXFactor = -3.5f;
                    break;
                //2nd
                case 1 :
                    _ZoomXFactor = -1.8f;
                    break;
                //3rd
                case 2 :
                    _ZoomXFactor = 0;
                    break;
                //4th
                case 3 :
                    _ZoomXFactor = 1.8f;
                    break;
            }
		if(_ZoomStatus == _ZoomType.ZoomOut)
		{
			// Zoom-out example: 2.0 down to 1.0 takes about 100 ticks, about 2 seconds, moving the
			// camera 4 units down and _ZoomXFactor sideways per tick.
			if(_CurrentZoomScale > _DefaultZoomScale)
			{
				_CurrentZoomScale = _CurrentZoomScale - 0.01f;
				tk2dCamera.Instance.ZoomFactor = _CurrentZoomScale;
				Vector3 pos =tk2dCamera.Instance.transform.position ;
				pos.x = pos.x + _ZoomXFactor;
				pos.y = pos.y -4f;

				tk2dCamera.Instance.transform.position = pos;
			}
			else
			{
				_ZoomStatus = _ZoomType.None;
				CancelInvoke("Zoom");
			}
		}
		else if (_ZoomStatus == _ZoomType.ZoomIn)
		{
			// Zoom-in stops 0.6 short of _MinZoomScale: with defaults it climbs from 1.0 to about
			// 1.4 in about 40 ticks, each moving the camera 10 right and 5 up in two halves with a
			// matrix update after each.
			if(_CurrentZoomScale < _MinZoomScale - 0.6f)
			{
				_CurrentZoomScale = _CurrentZoomScale + 0.01f;
				tk2dCamera.Instance.ZoomFactor = _CurrentZoomScale;
				tk2dCamera.Instance.enabled = true;
				tk2dCamera.Instance.camera.enabled = true;

				Vector3 pos = tk2dCamera.Instance.transform.position;
				tk2dCamera.Instance.transform.position = new Vector3(pos.x+5, pos.y + 2.5f, pos.z);
				tk2dCamera.Instance.UpdateCameraMatrix();
				pos = tk2dCamera.Instance.transform.position;
				tk2dCamera.Instance.transform.position = new Vector3(pos.x+5, pos.y + 2.5f, pos.z);
        			tk2dCamera.Instance.UpdateCameraMatrix();
			}
			else
			{
				_ZoomStatus = _ZoomType.None;
				// The repeating call is cancelled at the end of a zoom, in or out.
				CancelInvoke("Zoom");
				tk2dCamera.Instance.enabled = false;
			}
		}
	}
	
	public void ZoomIn()
	{
		// Restarts from the default zoom and reuses Zoom with 0.03-second ticks after a 1-second
		// delay.
		_CurrentZoomScale = _DefaultZoomScale;
		_ZoomStatus = _ZoomType.ZoomIn;
		InvokeRepeating("Zoom",1.0f,0.03F);
	}
	
	void Update()
	{
		if(m_Target!=null)
		{
			Vector3 _ViewPointPosition = Camera.mainCamera.WorldToViewportPoint(m_Target.position);
			
	        if (_ViewPointPosition.y > 0.3f || _ViewPointPosition.y < 0.4f || _ViewPointPosition.x > 0.4f || _ViewPointPosition.x < 0.5f)
	        {
	            m_Update = true;
	        }
	        else
	        {
	            m_Update = false;
	        }
	        m_CurrentPostion = m_Target.position;			
			// Following is skipped during the intro zoom-out so it does not fight the pans in
			// Zoom. m_fCameraVelocity holds the distance before this step; the lerp closes
			// deltaTime*5 of it, e.g. a tenth at 50 fps.
			if(m_Update && _ZoomStatus!=_ZoomType.ZoomOut)
			{
				Vector3 followPosition = m_FollowTransform.position;
				Vector3 goalPosition = new Vector3(followPosition.x,followPosition.y,m_ThisTransform.position.z);
				m_fCameraVelocity = Vector3.Distance(goalPosition, m_ThisTransform.position);
				m_ThisTransform.position = Vector3.Lerp(m_ThisTransform.position, goalPosition ,Time.deltaTime*5);
			}
			m_PreviousPosition = m_CurrentPostion;
		}
	}
	
    void StopCamera(GameObject go)
    {
        // this != null uses Unity's destroyed-object check, so a message arriving after
        // destruction does nothing.
        if (this != null)
        {
           GetComponent<CameraControl>().enabled = false;
        }
    }
    
    void EnableCamera(GameObject go)
    {
        if (this != null)
        {
           GetComponent<CameraControl>().enabled = true;
        }
    }
    
   	public void PlayerSpawnComplete(GameObject player)
	{
        m_bPlayerSpawned = true;
		m_Target = player.transform;
        // The player needs a child named FollowTransform; otherwise Find returns null and reading
        // .transform throws.
        m_FollowTransform = m_Target.Find("FollowTransform").transform;
	}
	
	public void SetTargetAndFollow(Transform target,Transform follow)
	{
		m_Target = target;
		m_FollowTransform = follow;
	}
	
	public void PlaySoundEffect(AudioClip clip)
	{
		if (GameManager.Instance.m_bSoundFXOn)
		{
			GetComponent<AudioSource>().PlayOneShot(clip);
		}
	}

	public void StartGameRaceMusic()
	{
		if (GameManager.Instance.m_bMusicOn)
		{
            // The index advances before loading, so the first call plays the second track; nothing
            // happens while music is off.
            _TRACK_INDEX = (_TRACK_INDEX + 1) % _TRACKS.Length;
			_AudioSourceComponent.clip = Resources.Load(_TRACK_RESOURCE_PATH, typeof(AudioClip)) as AudioClip;
			_AudioSourceComponent.volume = 0.2f;
			_AudioSourceComponent.Play();
			Messenger.Broadcast<string>("UpdateConsoleWindow",_TRACKS[_TRACK_INDEX]);/// shows current song
		}
	}

    void FadeIn(float deltaTime)
    {
        // Raises volume by 0.1 per second of the given frame time until it reaches 0.2, the level
        // StartGameRaceMusic sets.
        if (_AudioSourceComponent.volume < 0.2f)
        {
            _AudioSourceComponent.volume += 0.1f * deltaTime;
        }
    }
	
	public void FadeOutMusic()
	{
		// FadeOut removes 0.04 per tick, so 0.2 reaches zero in about 5 ticks: about 5 seconds
		// here, about half a second after the delay in the other overload.
		InvokeRepeating("FadeOut",0,1.0F);
	}
	
	public void FadeOutMusic(float startInSeconds)
	{
		InvokeRepeating("FadeOut",startInSeconds,0.1F);
	}

    void FadeOut()
    {
        if (_AudioSourceComponent.volume > 0f)
    	{
    		_AudioSourceComponent.volume -= 0.04f;
    	}
    	else
    	{
            CancelInvoke("FadeOut");
    	}
    }
	
}

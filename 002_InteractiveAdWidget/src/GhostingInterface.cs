using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Records the player's position as timed samples for ghost replays. It survives scene loads, and
/// the first instance to wake becomes the shared instance.
/// </summary>
public class GhostingInterface : MonoBehaviour
{
	#region Singleton
	public static GhostingInterface instance ;
	#endregion
	public float		m_fDataFeedInterval;
	public PlatformerController m_Player;
	
	public static  bool m_OnFixedUpdate;
	private float		m_StartTime;
	private int			m_StartFrameCount;
	private bool		m_Done;
	
	public List<DataFeed> 	 m_DataFeedList = new List<DataFeed>();
	public List<DataFeed>	 m_LoadedDatafeedList = new List<DataFeed>();
	
	void Awake ( ) 
	{
		// don't destroy this gameobject when scene loads
		DontDestroyOnLoad(gameObject);
		//singleton 
		if ( instance == null ) 
		{
			instance = this; 
		}
		else
		{
			// A later instance, e.g. one in a loaded scene, gives way to the first.
			Destroy(gameObject);
			return;
		}
		
		//add listeners
		Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawn);
		Messenger.MarkAsPermanent("PlayerSpawnComplete");
	}
	
	public void FillInTheData ( ) 
	{
		if(m_Player != null && GameManager.Instance.m_GameState != GameState.GhostPlay)
		{
			// Frames are counted from m_StartFrameCount, as FixedUpdate counts them.
			DataFeed dataFeed = new DataFeed (Time.frameCount - m_StartFrameCount , PlayerStates.Run , m_Player.transform.position , Time.time - m_StartTime);
			m_DataFeedList.Add( dataFeed );
		}
	}

	public void PlayerSpawn(GameObject player)
	{
		m_Player = player.GetComponent<PlatformerController>();
		if(m_Player != null)
		{
			// Recording in FixedUpdate starts only once the spawned object has a
			// PlatformerController, and each spawn starts a new recording.
			m_OnFixedUpdate = true;
			m_Done = false;
			m_DataFeedList.Clear();
		}
		if(m_Player != null && GameManager.Instance.m_GameState == GameState.GhostPlay)
		m_Player.enabled = true;
	}

	void FixedUpdate ( ) 
	{
		if(m_OnFixedUpdate)
		{
			// The start time and start frame are taken on the first fixed step after spawn, so
			// that sample is frame 0 with 0 elapsed. m_Done is cleared by the next spawn.
			if(!m_Done)
			{
				m_StartTime = Time.time;
				m_StartFrameCount = Time.frameCount;
				m_Done = true;
			}
			// Nothing is recorded during GhostPlay, so a replay does not add to the sample list.
			if(m_Player != null && GameManager.Instance.m_GameState != GameState.GhostPlay)
			{
				
				DataFeed dataFeed = new DataFeed (Time.frameCount - m_StartFrameCount , PlayerStates.Run , m_Player.transform.position , Time.time - m_StartTime);
				m_DataFeedList.Add( dataFeed );
			}
		}
	}
	
	 public void WriteDataToFile ( ) 
	 {
	 }
	 
	 public void ReadDataFromFile ( ) 
	 {
		 
	 }
}

/// <summary>
/// One recorded sample: frame, state, position and seconds since the first fixed step.
/// </summary>
public class DataFeed 
{
	public float		  	  m_FrameCount;
	public PlayerStates 	  m_PlayerState;
	public Position		      m_PlayerPosition;
	public float		  	  m_TimeElapsedAfterSpawn;
	
	public DataFeed ( float frameCount , PlayerStates playerState , Vector3 playerPosition , float timeElapsedAfterSpawn )
	{
		m_FrameCount = frameCount;
		m_PlayerPosition = new Position(playerPosition.x , playerPosition.y , playerPosition.z);
		m_PlayerState = playerState;
		m_TimeElapsedAfterSpawn = timeElapsedAfterSpawn;
	}
}

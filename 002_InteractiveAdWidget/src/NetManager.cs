using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persists across scenes. Each Awake overwrites instance, so the most recent one is referenced.
/// </summary>
public class NetManager : MonoBehaviour {
	
	public static NetManager instance;
	
	#region private variables
	public int 	m_iPlayerReadyCount;
	public int	m_iLevelLoadCount;
	public int 	m_iPlayersInstantiatedCount;
	bool		m_bStartGameTriggered;
	float		m_fGameStartTime;
	public bool m_bIncludeBots;
	public int m_iAIPlayersCount;
	
	int m_iCurrentLevelNumber;
	#endregion
	
	#region Player Lists
	public List<PlayerInfo>				 m_PlayersConnected = new List<PlayerInfo>();
	#endregion
	
	#region Spawn Points and Player Prefabs
	public List<LevelSpawnPoint> m_SpawnPointList = new List<LevelSpawnPoint>();
	public List<GameObject> m_PlayerPrefabList = new List<GameObject>();
	#endregion
	
	private List<PlayerController> m_PlayerControllerList = new List<PlayerController>();
	
	void Awake ( ) 
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		m_bStartGameTriggered = false;
	}

	void Update() {
	}
	
	private GameObject GetAICharacterByName ( string characterName, string playerName ) 
	{
		PlayerInfo playerInfo = new PlayerInfo();
		playerInfo.m_sCharacterName = characterName;
		playerInfo.m_sPlayerName = playerName;
		GameObject AIPlayerObject = GameManager.Instance.GetPlayerPrefab(playerInfo , GameMode.Multiplayer, true );
		PlayerController pController =  AIPlayerObject.GetComponent<PlayerController>();
		pController.m_sPlayerName = playerName;
		return AIPlayerObject;
	}
	
	private void PopulateSpawnPoints ( ) 
	{
		m_SpawnPointList.Clear();
		// The spawn list is rebuilt from scratch each call from the LevelSpawnPoint objects found
		// in the loaded scenes.
		LevelSpawnPoint[] tempSpawnPointsArray = FindObjectsOfType(typeof(LevelSpawnPoint)) as LevelSpawnPoint[];
		foreach(LevelSpawnPoint tempLevelSpawnPoint in tempSpawnPointsArray)
		{
			m_SpawnPointList.Add(tempLevelSpawnPoint);
		}
	}
	
	public void RemoveAllPlayers( ) 
	{
		// This also drops AI entries, since they live in the same list.
		m_PlayersConnected.Clear();
	}
	
	public void IncludeBots(bool includeBots)
	{
		m_bIncludeBots = includeBots;
	}


	/*
	 * As the connected Players list gets passed around mostly as a copy, core gets called multiple times instantiating
	 * multiple same AI characters. I chose not to pass the list by ref, because we are going to update the connected 
	 * players list a lot async wise, and in fear of having some issues due to locking, will rather lie to it as a copy.
	 * So removing the AI characters whenever they get instantiated.
	 * */
	public void RemoveAIPlayers()
	{
		for(int i=0;i< m_PlayersConnected.Count;i++)
		{
			if(m_PlayersConnected[i].isAIPlayer)
			{
				m_PlayersConnected.RemoveAt(i);
				// Stepping back lets the element that shifted into slot i be checked. Without it,
				// consecutive AI entries would be skipped.
				i--;
			}
		}
	}
	
}

[System.Serializable]
public class PlayerInfo
{
	public string 		m_sPlayerName;
	public string		m_sCharacterName;
	public GameObject	m_PlayerController;
	/// <summary>
	/// Entries with this flag are the ones RemoveAIPlayers drops.
	/// </summary>
	public bool			isAIPlayer;
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The race's AI hub. At the start it places the lobby's AI racers on the level's free start places, in
/// their starting order (the player's place, which the scene occupies, is m_iPlayerSpawnPosition). It keeps
/// the decision points the level registers, and an AI racer reaching a jump point jumps.
/// </summary>
public class AIManager : MonoBehaviour
{
	public static AIManager instance;

	public List<DecisionMakingPoint> m_ListofDecisionMakingPoints = new List<DecisionMakingPoint>();
	public int m_iPlayerSpawnPosition;

	private Dictionary<PlayerController, float> m_LastPositions = new Dictionary<PlayerController, float>();

	void Awake()
	{
		instance = this;
	}

	// The player stands on an occupied start place; each AI racer of the lobby takes the next free one.
	void Start()
	{
		List<LevelSpawnPoint> spawnPoints = new List<LevelSpawnPoint>(FindObjectsOfType(typeof(LevelSpawnPoint)) as LevelSpawnPoint[]);
		spawnPoints.Sort((a, b) => a.m_iStartingPosition.CompareTo(b.m_iStartingPosition));
		LevelSpawnPoint playerPlace = Util.FirstOrDefault(spawnPoints, p => p.m_bIsOccupied);
		if (playerPlace != null)
			m_iPlayerSpawnPosition = playerPlace.m_iStartingPosition;
		foreach (PlayerInfo playerInfo in GameManager.Instance.m_LobbyPlayers)
		{
			LevelSpawnPoint place = Util.FirstOrDefault(spawnPoints, p => !p.m_bIsOccupied);
			if (!playerInfo.isAIPlayer || place == null)
				continue;
			GameObject prefab = GameManager.Instance.GetPlayerPrefab(playerInfo, GameManager.Instance.m_GameMode, true);
			playerInfo.m_PlayerController = (GameObject)Instantiate(prefab, place.transform.position, Quaternion.identity);
			place.m_bIsOccupied = true;
		}
	}

	void Update()
	{
		foreach (PlayerController racer in GameManager.Instance.m_InGamePlayers)
		{
			if (racer == null || racer.tag != "AIPlayer")
				continue;
			float x = racer.transform.position.x;
			float lastX;
			if (m_LastPositions.TryGetValue(racer, out lastX))
			{
				foreach (DecisionMakingPoint point in m_ListofDecisionMakingPoints)
				{
					if (point.m_ObjectType == ObjectType.JumpPoint && lastX < point.m_vPosition.x && x >= point.m_vPosition.x)
						racer.GetComponent<PlatformControllerBase>().Jump();
				}
			}
			m_LastPositions[racer] = x;
		}
	}
}

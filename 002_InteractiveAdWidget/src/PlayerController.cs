using UnityEngine;

/// <summary>
/// A racer: who plays it, its character, rank, state and the power it holds. On its start it joins the
/// race: the player the scene holds (tag "Player") takes the lobby's player and character and becomes the
/// game's player, any other racer joins as a ghost; each gets its row of the race's stats. The pushes the
/// level gives it go to its movement controller.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public System.Guid m_iPlayerID = System.Guid.NewGuid();
	public int m_iPlayerCurrentRank;
	public PlayerStates m_sPlayerState;
	public string m_sPlayerName;
	public string m_sPlayerType;
	public string m_sCharacterName;
	public PlayerTrail[] m_TrailObjectArray;
	public Power m_CurrentPower = new Power();
	public PowerUpType m_NeutralizedBy = PowerUpType.None;
	public bool FinishedRace;

	void Start()
	{
		GameManager manager = GameManager.Instance;
		if (tag == "Player")
		{
			PlayerInfo playerInfo = Util.FirstOrDefault(manager.m_LobbyPlayers, p => !p.isAIPlayer);
			if (playerInfo != null)
				manager.SetPlayerInstance(playerInfo, gameObject);
			manager.PlayerSpawnComplete(gameObject);
			Messenger.AddListener<float>("ApplyJumperJump", ApplyJumperJump);
			Messenger.Broadcast<GameObject>("PlayerSpawnComplete", gameObject);
		}
		else
		{
			manager.RegisterGhost(gameObject);
			Messenger.Broadcast<GameObject>("RegisterGhost", gameObject);
		}
		if (manager.m_GameStats != null && !manager.m_GameStats.ContainsKey(m_sPlayerName))
		{
			GameStats stats = new GameStats();
			stats.session_id = manager.m_SessionId.ToString();
			stats.level_number = manager.m_CurrentGamePlayLevelNumber;
			stats.is_ai = tag != "Player";
			stats.is_multiplayer = manager.m_GameMode == GameMode.Multiplayer;
			stats.player_name = m_sPlayerName;
			manager.m_GameStats.Add(m_sPlayerName, stats);
		}
	}

	// The player boarding the ship at the level's end has finished: the racers' places go to the podium (the
	// game's stats, announcing the challenges completed), then the race's timer stops.
	void OnTriggerEnter(Collider other)
	{
		if (tag == "Player" && other.GetComponent<SpaceShip>() != null)
		{
			FinishedRace = true;
			Messenger.Broadcast("UpdatePlayerStats", PodiumData.FinishingOrder(this));
			HUDManager.Instance.StopGameTimer();
		}
	}

	// The player's HUD shows the power it now holds.
	public void AssignNewPower(Power power)
	{
		m_CurrentPower = power;
		if (tag == "Player")
			HUDManager.Instance.PowerChanged(power.m_PowerType);
	}

	// Another racer's power hit this one.
	public void Neutralize(PowerUpType powerType)
	{
		m_NeutralizedBy = powerType;
	}

	// A jump pad under the player: thrown up, running on.
	public void ApplyJumperJump(float force)
	{
		GetComponent<PlatformControllerBase>().Launch(force, 1f);
	}

	// A jumper throws the racer up, toward the side it faces.
	public void ApplyJumperJump(float force, Vector3 direction)
	{
		GetComponent<PlatformControllerBase>().Launch(force, direction.x < 0f ? -1f : 1f);
	}

	public void ApplySpeedBoost()
	{
		GetComponent<PlatformControllerBase>().SpeedBoost();
	}
}

using UnityEngine;

/// <summary>
/// A racer: who plays it, its character, rank, state and the power it holds.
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

	public void AssignNewPower(Power power)
	{
		m_CurrentPower = power;
	}

	// Another racer's power hit this one.
	public void Neutralize(PowerUpType powerType)
	{
		m_NeutralizedBy = powerType;
	}
}

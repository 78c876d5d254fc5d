using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The race's AI hub: the decision points the level registers and the player's spawn slot.
/// </summary>
public class AIManager : MonoBehaviour
{
	public static AIManager instance;

	public List<DecisionMakingPoint> m_ListofDecisionMakingPoints = new List<DecisionMakingPoint>();
	public int m_iPlayerSpawnPosition;

	void Awake()
	{
		instance = this;
	}
}

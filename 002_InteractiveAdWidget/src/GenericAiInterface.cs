using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the power table to the AI side. The weights of a power list become the ranges a pickup's
/// draw falls in: each power covers (m_fMin, m_fMax], one after the other.
/// </summary>
public class GenericAiInterface
{
	public static void PowerUpCollectionList(List<Power> powers)
	{
		int total = 0;
		foreach (Power power in powers)
		{
			power.m_fMin = total;
			total += Mathf.RoundToInt(power.m_fWaitage);
			power.m_fMax = total;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One racer's place on the finishing podium.
/// </summary>
public class PodiumData
{
	public string m_sPlayerName;
	public string m_sCharacterName;
	public string m_sPlayerTag;
	public string m_sFinishedTime;
	public int m_iFinishedPosition;
	public float m_fFinishedTimeFloat;

	// The racers in their places as the minimap ranks them when the finisher touches the finish: the
	// finisher at the race's time, each other racer at the time its distance to the finisher puts it at,
	// earlier for one ahead and never earlier for one placed behind.
	public static List<PodiumData> FinishingOrder(PlayerController finisher)
	{
		List<PodiumData> podium = new List<PodiumData>();
		float time = GameTimer.instance.GetFloatValueTime();
		float finishX = finisher.transform.position.x;
		foreach (PlayerController racer in GameManager.Instance.m_InGamePlayers)
		{
			PodiumData place = new PodiumData();
			place.m_sPlayerName = racer.m_sPlayerName;
			place.m_sCharacterName = racer.m_sCharacterName;
			place.m_sPlayerTag = racer.tag;
			place.m_iFinishedPosition = racer.m_iPlayerCurrentRank;
			float behind = (finishX - racer.transform.position.x) / GameManager.Instance.m_fGameMoveSpeed;
			if (racer.m_iPlayerCurrentRank > finisher.m_iPlayerCurrentRank)
				behind = Mathf.Max(behind, 0f);
			place.m_fFinishedTimeFloat = racer.FinishedRace ? time : time + behind;
			place.m_sFinishedTime = GameTimer.instance.ConvertTimeToString(place.m_fFinishedTimeFloat);
			podium.Add(place);
		}
		podium.Sort((a, b) => a.m_iFinishedPosition.CompareTo(b.m_iFinishedPosition));
		return podium;
	}
}

using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A race level, read with its zone from the "Zones" resource: its number, name, race map, trophies per
/// place and challenges.
/// </summary>
public class LevelInfo
{
	public int LevelNumber;
	public string Name;
	public string MapName;

	// Trophies for the first, second and third place.
	public List<int> TrophiesAwarded = new List<int>();

	[XmlArray("Challenges")]
	public List<ChallengeInfo> Challenges = new List<ChallengeInfo>();

	[XmlIgnore]
	public ZoneInfo Zone;

	[XmlIgnore]
	public string LevelNumberStr
	{
		get { return LevelNumber.ToString(); }
	}

	[XmlIgnore]
	public int ChallengesCompleted
	{
		get { return Util.FilterList(Challenges, c => c.IsCompleted).Count; }
	}

	// A level is open from the start unless the data says otherwise; a closed one opens for its gems.
	public bool IsInitiallyUnlocked = true;
	public int GemsToUnlock;

	// The level's button on the world map, while the map is shown.
	[XmlIgnore]
	public UnityEngine.GameObject CheckpointGameObject;

	[XmlIgnore]
	public bool IsUnlocked
	{
		get { return IsInitiallyUnlocked || LocalStorage.Instance.GetBool(LevelManager.UNLOCKED_LEVEL_KEY + LevelNumber); }
	}

	[XmlIgnore]
	public int ChallengesCount
	{
		get { return Challenges.Count; }
	}

	// Races on a level use the power table of its zone.
	[XmlIgnore]
	public List<PowerStruct> PowerDistribution
	{
		get { return Zone.PowerDistribution; }
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// The zones and levels of the world map, read once from the "Zones" resource, and the player's place in
/// them: the current zone (LocalStorage "current_zone") and the races played ("total_races").
/// </summary>
public class ZoneManager
{
	static List<ZoneInfo> _Zones;

	public static List<ZoneInfo> AllZones
	{
		get
		{
			if (_Zones == null)
				Load();
			return _Zones;
		}
	}

	public static IEnumerable<LevelInfo> AllLevels
	{
		get
		{
			foreach (ZoneInfo zone in AllZones)
			{
				foreach (LevelInfo level in zone.Levels)
					yield return level;
			}
		}
	}

	public static int CurrentZoneNumber
	{
		get { return Math.Max(1, LocalStorage.Instance.GetInt("current_zone")); }
	}

	// The furthest level the player can race: the last open level of the zones open for play.
	public static int CurrentLevelNumber
	{
		get
		{
			int levelNumber = 1;
			foreach (LevelInfo level in AllLevels)
			{
				if (level.IsUnlocked && level.Zone.IsPlayable)
					levelNumber = level.LevelNumber;
			}
			return levelNumber;
		}
	}

	public static int TotalGamesPlayed
	{
		get { return LocalStorage.Instance.GetInt("total_races"); }
	}

	public static LevelInfo GetLevelInfoByLevelNumber(int levelNumber)
	{
		return Util.FirstOrDefault(AllLevels, l => l.LevelNumber == levelNumber);
	}

	// Links each level to its zone, each challenge to its level and each condition to its challenge.
	static void Load()
	{
		_Zones = Util.DeSerializeFromResource<List<ZoneInfo>>("Zones");
		foreach (ZoneInfo zone in _Zones)
		{
			foreach (LevelInfo level in zone.Levels)
			{
				level.Zone = zone;
				foreach (ChallengeInfo challenge in level.Challenges)
				{
					challenge.Level = level;
					foreach (Condition condition in challenge.Conditions)
						condition.Challenge = challenge;
				}
			}
		}
	}
}

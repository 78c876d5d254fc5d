using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// One racer's stats for one race: a row of the "stats" table. The fields are named after the columns,
/// and the indexer reads a column's value by name.
/// </summary>
public class GameStats
{
	public static class COLUMNS
	{
		public const string session_id = "session_id";
		public const string level_number = "level_number";
		public const string is_ai = "is_ai";
		public const string is_multiplayer = "is_multiplayer";
		public const string player_name = "player_name";
		public const string ending_pos = "ending_pos";
		public const string player_time = "player_time";
		public const string time_p1 = "time_p1";
		public const string time_p2 = "time_p2";
		public const string time_p3 = "time_p3";
		public const string time_p4 = "time_p4";
		public const string opponent_positions = "opponent_positions";
		public const string hit_by_timefreeze = "hit_by_timefreeze";
		public const string coins_earned_in_race = "coins_earned_in_race";
		public const string gems_earned = "gems_earned";
		public const string trophies_earned_in_challenges = "trophies_earned_in_challenges";
		public const string challenges_completed = "challenges_completed";
		public const string egg_hit = "egg_hit";
		public const string portal_hit = "portal_hit";
		public const string punchbox_hits = "punchbox_hits";
		public const string num_of_deaths = "num_of_deaths";
		public const string coins_earned_powers_collected = "coins_earned_powers_collected";
		public const string coins_earned_early_completion = "coins_earned_early_completion";
		public const string coins_earned_opponents_hit = "coins_earned_opponents_hit";
		public const string coins_earned_hit_by_opponents = "coins_earned_hit_by_opponents";
		public const string coins_earned_deaths = "coins_earned_deaths";

		public static readonly string[] All = {
			session_id, level_number, is_ai, is_multiplayer, player_name, ending_pos, player_time,
			time_p1, time_p2, time_p3, time_p4, opponent_positions, hit_by_timefreeze,
			coins_earned_in_race, gems_earned, trophies_earned_in_challenges, challenges_completed,
			egg_hit, portal_hit, punchbox_hits, num_of_deaths, coins_earned_powers_collected, coins_earned_early_completion,
			coins_earned_opponents_hit, coins_earned_hit_by_opponents, coins_earned_deaths
		};
	}

	public string session_id = string.Empty;
	public int level_number;
	public bool is_ai;
	public bool is_multiplayer;
	public string player_name = string.Empty;
	public int ending_pos;
	public float player_time;
	public float time_p1;
	public float time_p2;
	public float time_p3;
	public float time_p4;
	public string opponent_positions = string.Empty;
	public int hit_by_timefreeze;
	public int coins_earned_in_race;
	public int gems_earned;
	public int trophies_earned_in_challenges;
	public string challenges_completed = string.Empty;
	public int egg_hit;
	public int portal_hit;
	public int punchbox_hits;
	public int num_of_deaths;
	// Where the race's coins came from; what was lost is negative.
	public int coins_earned_powers_collected;
	public int coins_earned_early_completion;
	public int coins_earned_opponents_hit;
	public int coins_earned_hit_by_opponents;
	public int coins_earned_deaths;

	// The challenges of the row's level.
	public List<ChallengeInfo> Challenges
	{
		get { return ZoneManager.GetLevelInfoByLevelNumber(level_number).Challenges; }
	}

	// The level's trophies for a place from 1 to 3, and the challenges' trophies.
	public int TotalTrophiesEarned
	{
		get
		{
			List<int> awarded = ZoneManager.GetLevelInfoByLevelNumber(level_number).TrophiesAwarded;
			return trophies_earned_in_challenges + (ending_pos >= 1 && ending_pos <= awarded.Count ? awarded[ending_pos - 1] : 0);
		}
	}

	static bool IsColumn(string column)
	{
		return Array.IndexOf(COLUMNS.All, column) >= 0;
	}

	// A numeric column's value (true is 1); an unknown or text column reads as 0.
	public float this[string column]
	{
		get
		{
			FieldInfo field = IsColumn(column) ? typeof(GameStats).GetField(column) : null;
			if (field == null || field.FieldType == typeof(string))
				return 0f;
			return Convert.ToSingle(field.GetValue(this));
		}
	}

	// The column summed over the player's earlier races on the level.
	public static float GetMultiRaceColumnFromProfile(LevelInfo level, string column)
	{
		if (!IsColumn(column))
			return 0f;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("@level", level.LevelNumber);
		object sum = Database.ExecuteScalar("SELECT TOTAL(" + column + ") FROM stats WHERE is_ai=0 AND level_number=@level", parameters);
		return Convert.ToSingle(sum);
	}

	// Stores every racer's row. The player's single-player race first completes the level's open challenges
	// that it meets (each one is announced), then pays the race's coins, gems and trophies and counts toward
	// the races played and won.
	public static void HandleGameOver(List<GameStats> stats)
	{
		string[] names = new string[COLUMNS.All.Length];
		for (int i = 0; i < names.Length; i++)
			names[i] = "@" + COLUMNS.All[i];
		string insert = "INSERT INTO stats (" + string.Join(",", COLUMNS.All) + ") VALUES (" + string.Join(",", names) + ")";
		foreach (GameStats row in stats)
		{
			bool playersRace = !row.is_ai && !row.is_multiplayer;
			if (playersRace)
			{
				foreach (ChallengeInfo challenge in row.Challenges)
				{
					if (!challenge.IsCompleted && challenge.UpdateStatus(row))
						Messenger.Broadcast<ChallengeInfo>("ChallengeCompleted", challenge);
				}
			}
			Dictionary<string, object> values = new Dictionary<string, object>();
			foreach (string column in COLUMNS.All)
				values.Add("@" + column, typeof(GameStats).GetField(column).GetValue(row));
			Database.ExecuteNonQuery(insert, values);
			if (!playersRace)
				continue;
			PlayerProfile.Coins += row.coins_earned_in_race;
			PlayerProfile.CurrentGems += row.gems_earned;
			PlayerProfile.CurrentTrophies += row.TotalTrophiesEarned;
			LocalStorage.Instance.SetInt("total_races", LocalStorage.Instance.GetInt("total_races") + 1);
			if (row.ending_pos == 1)
				LocalStorage.Instance.SetInt("total_races_won", LocalStorage.Instance.GetInt("total_races_won") + 1);
		}
	}

	// Every stored row, as JSON, for the stats upload.
	public static string GetDataToSync()
	{
		return SimpleJson.SimpleJson.SerializeObject(Database.Query("SELECT * FROM stats"));
	}
}

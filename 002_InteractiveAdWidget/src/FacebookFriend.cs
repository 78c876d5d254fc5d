using System;
using System.Collections.Generic;

/// <summary>
/// A friend who plays the game, as the game server describes them: name, trophies, zone and race stats,
/// and, for a level, their best time and challenges completed. A stat the server does not give reads "NA".
/// </summary>
public class FacebookFriend
{
	public const string NOT_AVAILABLE = "NA";

	public string Id;
	public string Name;
	public string FirstName;
	public int Trophies;
	public int ZoneNumber;
	public string RacesPlayed = NOT_AVAILABLE;
	public string RacesWon = NOT_AVAILABLE;
	public string TotalHits = NOT_AVAILABLE;
	public string TotalDeaths = NOT_AVAILABLE;
	public double BestTime;
	public bool[] ChallengesCompleted = new bool[0];

	public FacebookFriend(IDictionary<string, object> friend)
	{
		Id = Convert.ToString(Value(friend, "id", string.Empty));
		Name = Convert.ToString(Value(friend, "name", string.Empty));
		FirstName = Convert.ToString(Value(friend, "first_name", Name));
		Trophies = Convert.ToInt32(Value(friend, "trophies", 0));
		ZoneNumber = Convert.ToInt32(Value(friend, "zone", 1));
		RacesPlayed = Convert.ToString(Value(friend, "races", NOT_AVAILABLE));
		RacesWon = Convert.ToString(Value(friend, "wins", NOT_AVAILABLE));
		TotalHits = Convert.ToString(Value(friend, "hits", NOT_AVAILABLE));
		TotalDeaths = Convert.ToString(Value(friend, "deaths", NOT_AVAILABLE));
		BestTime = Convert.ToDouble(Value(friend, "bt", 0.0));
		// Challenges completed in the level, as the leaderboard rows give them: 1 for done.
		List<object> completed = Value(friend, "cc", null) as List<object>;
		if (completed != null)
			ChallengesCompleted = completed.ConvertAll(c => Convert.ToInt64(c) == 1).ToArray();
	}

	static object Value(IDictionary<string, object> friend, string key, object fallback)
	{
		return friend.ContainsKey(key) && friend[key] != null ? friend[key] : fallback;
	}

	// Wins out of races, in whole percent; "NA" while either is unknown.
	public string WinPercentage
	{
		get
		{
			int races, wins;
			if (!int.TryParse(RacesPlayed, out races) || !int.TryParse(RacesWon, out wins))
				return NOT_AVAILABLE;
			return races > 0 ? (wins * 100 / races).ToString() : "0";
		}
	}

	public string ImageURL
	{
		get { return string.Format("https://graph.facebook.com/{0}/picture", Id); }
	}
}

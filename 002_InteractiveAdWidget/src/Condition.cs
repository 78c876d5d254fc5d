/*
 * Represents one test inside a challenge. It sums the named stat columns, compares the total with
 * Value using Operator, and on failure formats FailureResponse with that total. Single-race
 * challenges read only the current race stats. Any other type adds the totals stored in the
 * profile for the level to any current stats.
 */
using System;
using System.Xml.Serialization;

public class Condition
{
	public Condition()
	{
	}

	public ChallengeInfo Challenge;
	public int Seq;

	[XmlElement("Property")]
	public string[] Property;

	public string Operator;
	public float Value;
	public string FailureResponse;

	public bool CheckIfMatches(GameStats stats, out string message)
	{
		message = string.Empty;

		bool result = false;
		float value = 0.0f;

		foreach (string property in Property)
		{
			// A finishing position or time of zero means no finished race, so the condition fails
			// at once and the message stays empty.
			if (GameStats.COLUMNS.ending_pos == property && (null == stats || stats[property] == 0))
			{
				return false;
			}
			else if (GameStats.COLUMNS.player_time == property && (null == stats || stats[property] == 0))
			{
				return false;
			}
				
			if ("SingleRace".ToLower() == Challenge.TypeOfChallenge.ToLower())
			{
				if (null != stats)
				{
					value += stats[property.Trim(new char[]{'\r', '\n', ' '})];
				}
			}
			else
			{
				value += GameStats.GetMultiRaceColumnFromProfile(Challenge.Level, property.Trim(new char[]{'\r', '\n', ' '}));

				if (null != stats)
				{
					value += stats[property.Trim(new char[]{'\r', '\n', ' '})];
				}
			}
		}

		// An operator outside these six leaves result false, so the condition fails.
		switch(Operator.ToLower())
		{
			case "eq":
				result = value == Value;
				break;
			case "ne":
				result = value != Value;
				break;
			case "gt":
				result = value > Value;
				break;
			case "gte":
				result = value >= Value;
				break;
			case "lt":
				result = value < Value;
				break;
			case "lte":
				result = value <= Value;
				break;
		}

		if (!result)
		{
			// The summed total fills {0}; e.g. a total of 3 with "Only {0} coins" gives "Only 3
			// coins".
			message = string.Format(FailureResponse, value);
		}

		return result;
	}
}

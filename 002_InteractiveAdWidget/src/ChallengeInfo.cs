using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Challenge definition read by XmlSerializer; Level is not serialized and must be set before Id,
/// IsCompleted or Message are used.
/// </summary>
public class ChallengeInfo
{
	string _Message = string.Empty;

	public ChallengeInfo()
	{
	}

	[XmlIgnore]
	public LevelInfo Level;
	public string Name;
	public string Description;
	public string TypeOfChallenge;
	public string AwardType;
	public int AwardValue;
	bool _IsRecentlyCompleted;

	[XmlArray("Conditions")]
	public List<Condition> Conditions;

	/// <summary>
	/// Completion is stored under this key, e.g. zone "Beach", level "3", name "Win" gives
	/// "Beach_3_Win"; renaming any part orphans saved progress.
	/// </summary>
	public string Id
	{
		get
		{
			return string.Format("{0}_{1}_{2}", Level.Zone.Name, Level.LevelNumberStr, Name);
		}
	}

	[XmlIgnore]
	public bool IsRecentlyCompleted
	{
		// Reading this clears the flag, so only the first read after completion returns true.
		get
		{
			if (_IsRecentlyCompleted)
			{
				_IsRecentlyCompleted = false;
				return true;
			}
			return false;
		}
	}

	[XmlIgnore]
	public bool IsCompleted
	{
		get
		{
			return GetChallengeStatus();
		}
	}

	public string Message
	{
		get
		{
			// Multi-race progress is recomputed from the stored profile alone (null stats) so the
			// message reflects totals so far.
			if (!IsCompleted && "MultiRace" == TypeOfChallenge)
			{
				UpdateStatus(null);
			}

			// The message is consumed on read; a second read returns empty until the next status
			// check.
			string returnVal = _Message;
			_Message = string.Empty;

			return returnVal;
		}
	}

	/// <returns>True if the challenge has been completed.</returns>
	public bool UpdateStatus(GameStats stats) 
	{
		// The multi-race message path passes null stats: a true result there saves the completion
		// with no race row to pay the award into.
		bool result = CheckStatus(stats, out _Message);

		if (result && null != stats)
		{
			switch(AwardType.ToUpper())
			{
				case "COIN":
					stats.coins_earned_in_race += AwardValue;
					break;
				case "GEM":
					stats.gems_earned += AwardValue;
					break;
				case "TROPHY":
					stats.trophies_earned_in_challenges += AwardValue;
					break;
			}

			// Whole names are compared, so a name contained in an existing entry is still added.
			if (!("," + stats.challenges_completed + ",").Contains("," + Name + ",")) // no duplicates
			{
				stats.challenges_completed +=  (string.IsNullOrEmpty(stats.challenges_completed) ? string.Empty : ",") + Name;
			}
		}

		if (result)
		{
			SetChallengeStatus(true);
		}

		return result;
	}

	public bool CheckStatus(GameStats stats)
	{
		string message = string.Empty;
		return CheckStatus(stats, out message);
	}

	public bool CheckStatus(GameStats stats, out string message)
	{
		message = string.Empty;

		// An empty Conditions list makes the challenge complete immediately.
		foreach(Condition condition in Conditions)
		{
			// NOTE: As soon any condition is not true, we can get out cause all conditions have to be met.  
			if (!condition.CheckIfMatches(stats, out message))
			{
				return false;
			}
		}

		message = this.Description;
		return true;
	}

	void SetChallengeStatus(bool status)
	{
		_IsRecentlyCompleted = status;
		LocalStorage.Instance.SetInt(Id, status ? 1 : 0);
	}

	bool GetChallengeStatus()
	{
		return LocalStorage.Instance.HasKey(Id) ? LocalStorage.Instance.GetInt(Id) == 1 : false;
	}
}

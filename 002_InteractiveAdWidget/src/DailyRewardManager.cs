/*
 * Tracks a daily login streak in local storage and picks the reward for the current day.
 * GetDailyReward compares the server date with the date of the last claim. The next calendar day
 * extends the streak, any other earlier or later day restarts it at 1, and the same day returns
 * null. Days 1 to 5 pay fixed amounts, and every later day gets a random reward.
 */
using System;
using System.Collections.Generic;

public class DailyRewardManager
{
	static List<DailyReward> _Rewards;
	
	public DailyRewardManager()
	{
	}
	
	public static List<DailyReward> Rewards
	{
		get
		{			
			if (null == _Rewards)
			{
				Load();
			}
			
			return _Rewards;
		}
	}
	
	static void Load()
	{
		if (null == _Rewards)
		{
			// The last entry leaves AwardType null and AwardValue at -1, so Redeem picks both at
			// random. Its StreakLength of int.MaxValue marks it as the catch-all.
			_Rewards = new List<DailyReward>()
			{
				new DailyReward(){ StreakLength = 1, AwardType = "Coin", AwardValue = 100},
				new DailyReward(){ StreakLength = 2, AwardType = "Coin", AwardValue = 150},
				new DailyReward(){ StreakLength = 3, AwardType = "Coin", AwardValue = 300},
				new DailyReward(){ StreakLength = 4, AwardType = "Gems", AwardValue = 10},
				new DailyReward(){ StreakLength = 5, AwardType = "Gems", AwardValue = 20},
				new DailyReward(){ StreakLength = int.MaxValue}
			};
		}
	}

	public static DateTime StreakStart
	{
		get
		{
			// Missing keys become DateTime.MinValue, so a first-time player can never match
			// "tomorrow" and starts a new streak.
			int start = LocalStorage.Instance.HasKey("daily_reward_start") ? LocalStorage.Instance.GetInt("daily_reward_start") : -1;
			return -1 == start ? DateTime.MinValue : Util.FromUnixTimestamp(start);
		}
	}
	
	public static DateTime StreakLast
	{
		get
		{
			int last = LocalStorage.Instance.HasKey("daily_reward_last") ? LocalStorage.Instance.GetInt("daily_reward_last") : -1;
			return -1 == last ? DateTime.MinValue : Util.FromUnixTimestamp(last);
		}
	}
	
	public static int StreakLength
	{
		get
		{
			return LocalStorage.Instance.HasKey("daily_reward_streak") ? LocalStorage.Instance.GetInt("daily_reward_streak") : -1;
		}
	}

	public static DailyReward GetDailyRewardForDay(int day)
	{
		DailyReward reward = null;
		
		if (day > 0)
		{
			foreach(DailyReward d in Rewards)
			{
				// Entries are checked in list order, so days 1 to 5 match their exact entry before
				// the catch-all; day 6 or 40 gets the catch-all.
				if (int.MaxValue == d.StreakLength || d.StreakLength == day)
				{
					reward = d;
					break;
				}
			}
		}
		
		return reward;
	}

	public static DailyReward GetDailyReward()
	{
		DailyReward reward = null;		
		// -1 means no server time is known; then storage is untouched and null is returned.
		if (-1 != Settings.ServerTimestamp)
		{
			DateTime tomorrow = StreakLast.AddDays(1);
			// E.g. last claim on the 3rd: a server date of the 4th increments the streak, the 3rd
			// again returns null, and the 6th resets the streak to 1.
			if (Settings.ServerDateTime.Date == tomorrow.Date)
			{
                LocalStorage.Instance.Increment("daily_reward_streak");
				LocalStorage.Instance.SetInt("daily_reward_last", Settings.ServerTimestamp);
				reward = GetDailyRewardForDay(StreakLength);
			}
			else if (StreakLast.Date != Settings.ServerDateTime.Date)
			{
                LocalStorage.Instance.SetInt("daily_reward_streak", 1);
				LocalStorage.Instance.SetInt("daily_reward_start", Settings.ServerTimestamp);
				LocalStorage.Instance.SetInt("daily_reward_last", Settings.ServerTimestamp);
				reward = GetDailyRewardForDay(StreakLength);
			}

			Util.Log("[DailyRewardManager] GetDailyReward - " + (reward != null ? reward.ToString() : "<null>"));
		}
		
		return reward;
	}
}

/*
 * Represents one entry in the daily reward table. Redeem credits the entry to the player's coins
 * or gems and returns the type and amount paid. An empty AwardType, or an AwardValue of -1, is
 * replaced by a random pick from the fixed tables built in the static constructor.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class DailyReward
{
    static readonly string[] _AllowedAwardTypes;
    static readonly Dictionary<string, int[]> _AllowedAwardValues;
    public int StreakLength;
    public string AwardType;
    public int AwardValue = -1;

    static DailyReward()
	{
        _AllowedAwardTypes = new string[] { "Coin", "Gems" };
        Dictionary<string, int[]> awardValues = new Dictionary<string, int[]>();
        awardValues.Add("Coin", new int[] { 400, 425, 450, 475, 500, 525, 550, 575, 600, 625, 650, 675, 700 });
        awardValues.Add("Gems", new int[] { 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 037, 38, 39, 40});
        _AllowedAwardValues = awardValues;
	}
	
	public DailyReward()
	{
	}
	
	public KeyValuePair<string, int> Redeem()
	{
		int value = AwardValue;
		string type = AwardType;
		
		if (string.IsNullOrEmpty(type))
		{
			// Random.Range with int arguments excludes the upper bound, so every index from 0 to
			// Length - 1 can be picked.
			type = _AllowedAwardTypes[UnityEngine.Random.Range(0, _AllowedAwardTypes.Length)];
		}
		
		if (-1 == value)
		{
			// The amount is drawn from the table of the type chosen above; a type that is not a
			// key of the table throws KeyNotFoundException.
			value = _AllowedAwardValues[type][UnityEngine.Random.Range(0, _AllowedAwardValues[type].Length)];
		}
		
		Util.Log("[DailyReward] Redeem Streak:" + StreakLength + " " + type + ":" + value);
		
		KeyValuePair<string, int> reward = new KeyValuePair<string, int>(type, value);
		// Any other type is still returned but credits nothing.
		switch(type)
		{
			case "Coin":
				PlayerProfile.Coins += value;
				break;
			case "Gems":
				PlayerProfile.CurrentGems += value;
				break;
		}
		
		return reward;
	}
	
	public override string ToString()
	{
		return string.Format ("\nDailyReward StreakLength:{0} AwardType:{1} AwardValue:{2}",
		        StreakLength, AwardType, AwardValue);
	}
}

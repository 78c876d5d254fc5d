using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A zone of the world map, read from the "Zones" resource: its levels, the power table its races use and
/// the powers it brings in, which a race introduces once (LocalStorage "power_intro_shown_" and the number).
/// </summary>
public class ZoneInfo
{
	public int Number;
	public string Name;

	[XmlArray("Levels")]
	public List<LevelInfo> Levels = new List<LevelInfo>();

	[XmlArray("PowerDistribution")]
	public List<PowerStruct> PowerDistribution = new List<PowerStruct>();

	// The player's friends who are in this zone, as the game server last gave them.
	[XmlIgnore]
	public List<FacebookFriend> Friends = new List<FacebookFriend>();

	// What opening the zone takes: trophies before it can be unlocked, then a wait of SecondsToUnlock,
	// or gems at any time; the coins it awards once open; the character level its races expect.
	public int TrophiesToUnlock;
	public int SecondsToUnlock;
	public int GemsRequiredToUnlock;
	public int UnlockAward;
	public int MinimumCharacterLevel;

	string Key(string name)
	{
		return string.Format("zone_{0}_{1}", Number, name);
	}

	// Zones up to the player's current zone are open; a later one is unlocked once its timer has started.
	[XmlIgnore]
	public bool IsUnlocked
	{
		get { return Number <= ZoneManager.CurrentZoneNumber || LocalStorage.Instance.HasKey(Key("unlock_start")); }
	}

	// Zones up to the player's current zone are playable, but one whose timer has run out only once its
	// award is paid: until then the map shows its lock popup, whose poll opens it with the award.
	[XmlIgnore]
	public bool IsPlayable
	{
		get
		{
			if (LocalStorage.Instance.HasKey(Key("unlock_start")) && TimeRemainingToPlay <= 0)
				return IsUnlockAwardRedeemed;
			return Number <= ZoneManager.CurrentZoneNumber;
		}
	}

	// The player has the trophies for a zone that is not unlocked yet.
	[XmlIgnore]
	public bool IsRecentlyUnlocked
	{
		get { return !IsUnlocked && PlayerProfile.CurrentTrophies >= TrophiesToUnlock; }
	}

	// Seconds left on the unlock timer, the whole wait before it starts. A timer that has run out makes
	// the zone the player's current zone.
	[XmlIgnore]
	public int TimeRemainingToPlay
	{
		get
		{
			if (!LocalStorage.Instance.HasKey(Key("unlock_start")))
				return SecondsToUnlock;
			DateTime start = new DateTime(long.Parse(LocalStorage.Instance.GetString(Key("unlock_start"))));
			int remaining = Math.Max(0, SecondsToUnlock - (int)(DateTime.Now - start).TotalSeconds);
			if (remaining == 0)
				MakeCurrentZone();
			return remaining;
		}
	}

	[XmlIgnore]
	public bool IsUnlockAwardRedeemed
	{
		get { return LocalStorage.Instance.GetBool(Key("award_redeemed")); }
	}

	[XmlIgnore]
	public bool CharacterUpgradeShown
	{
		get { return LocalStorage.Instance.GetBool(Key("character_upgrade_shown")); }
		set { LocalStorage.Instance.SetBool(Key("character_upgrade_shown"), value); }
	}

	public void StartUnlocking(DateTime start)
	{
		LocalStorage.Instance.SetString(Key("unlock_start"), start.Ticks.ToString());
	}

	// Opens the zone now for its gems.
	public void UnlockImmediately()
	{
		PlayerProfile.CurrentGems -= GemsRequiredToUnlock;
		MakeCurrentZone();
	}

	public void RedeemUnlockAward()
	{
		if (IsUnlockAwardRedeemed)
			return;
		PlayerProfile.Coins += UnlockAward;
		LocalStorage.Instance.SetBool(Key("award_redeemed"), true);
	}

	void MakeCurrentZone()
	{
		if (Number > ZoneManager.CurrentZoneNumber)
			LocalStorage.Instance.SetInt("current_zone", Number);
	}

	[XmlArray("Powers")]
	public List<PowerInfo> Powers = new List<PowerInfo>();

	[XmlIgnore]
	public bool PowerIntroShown
	{
		get { return LocalStorage.Instance.GetBool("power_intro_shown_" + Number); }
		set { LocalStorage.Instance.SetBool("power_intro_shown_" + Number, value); }
	}
}

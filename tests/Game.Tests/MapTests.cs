/*
 * Exercises the world map and its popups by scripted taps, and by calls into the zone, energy and
 * daily-reward code. Player builds a returning player, racing at level 1, whose save is
 * overwritten with chosen keys. Map runs the example straight into the map scene with no server.
 * MapHere instead starts the game inside the test process, so scene objects and statics can be
 * inspected and the clock advanced with Play.Seconds. Times are written as local DateTime ticks or
 * UTC timestamps relative to now, so each assertion about timers and refills is a difference from
 * the moment the test ran.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map and its popups, run through the example as a user runs them, and the rules of its
/// clocks and unlocks. Times are set in the save, against the machine's clock that the game reads.
/// </summary>
public class MapTests
{
	// A returning player racing as Santa (level 1), with the given saved values: key, value, ...
	internal static string Player(params object[] saved)
	{
		// The returning player's save must exist first. The pairs below then overwrite its keys,
		// and Save writes the result back to the data folder.
		string data = Run.ReturningPlayer();
		PlayerProfile.CurrentCharacterName = "Santa";
		PlayerProfile.AddCharacterToInventory(CharacterManager.GetCharacterByName("Santa"));
		// Reads the arguments as key/value pairs. An odd count makes saved[i + 1] run past the
		// array end.
		for (int i = 0; i < saved.Length; i += 2)
			LocalStorage.Instance.SetString((string)saved[i], Convert.ToString(saved[i + 1], CultureInfo.InvariantCulture));
		PlayerProfile.Save();
		return data;
	}

	static string MinutesAgo(double minutes)
	{
		// Local-time ticks, as the game reads them for energy refills and zone unlocks. For
		// example, MinutesAgo(25) is now minus 25 minutes.
		return DateTime.Now.AddMinutes(-minutes).Ticks.ToString();
	}

	static string Map(string data, string commands)
	{
		// No server file is passed, and the game opens on the map instead of the main menu.
		return Run.Example(data, commands, null, "ZoneSelectionScene");
	}

	// The map started in this process, on a player who has had today's daily reward.
	static ZoneSelectionScene MapHere(string data)
	{
		// Marks today's reward as taken, so the daily reward popup stays closed and the map's own
		// objects are the ones under test.
		LocalStorage.Instance.SetInt("daily_reward_last", Util.CurrentUTCTimestamp);
		PlayerProfile.Save();
		Play.Game(data, "ZoneSelectionScene");
		// The map was started in this process, so its scene script can be looked up directly.
		return (ZoneSelectionScene)UnityEngine.Object.FindObjectOfType(typeof(ZoneSelectionScene));
	}

	[Fact]
	public void MapShowsLevelsLocksAndZonesAndRemembersTheZone()
	{
		// A won challenge on level 1 lets the progress bars be told apart.
		string data = Player("Zone1_1_Win", 1);
		string output = Map(data, "show;tap m_NextButton;show");
		Assert.Contains("Zone1/Level1/m_LevelNumber: 1", output);
		// 0.33333334 is 1/3 in single precision.
		Assert.Contains("Zone1/Level1/m_ProgressBar: 0.33333334", output);
		Assert.Contains("Zone1/Level2/m_ProgressBar: 0", output);
		Assert.Contains("Zone1/Level3/m_ProgressBar: 1", output);
		Assert.Contains("Zone1/Level8/m_LockIcon: lock", output);
		Assert.DoesNotContain("Level1/m_LockIcon", output);
		// With 0 trophies and 20 required, the lock shows the full 20 still missing.
		Assert.Contains("Zone2/LockPopup/m_DescriptionLabel: 20 more trophies to unlock", output);
		Assert.Contains("Zone2/LockPopup/m_TrophiesCount: 0 / 20", output);
		Assert.DoesNotContain("Zone2/Level9/", output);
		// Tapping next moves the selected radio button from the first zone to the second.
		Assert.Matches("(?s)m_RadioButtons0: RadioSelect.*m_RadioButtons1: RadioSelect", output);
		output = Map(data, "show;tap m_PrevButton;show");
		Assert.Matches("(?s)m_RadioButtons1: RadioSelect.*m_RadioButtons0: RadioSelect", output);
		// Stepping back to the first zone is saved as index 0.
		Assert.Equal(0, Run.Saved(data).GetInt("current_zone_index"));
	}

	[Fact]
	public void TooLowACharacterOffersTheUpgradeThenTheStoreOrTheRace()
	{
		// Level 9 in zone 2 needs a stronger character than Santa, so the upgrade popup appears.
		// Its change-avatar button leads to the character store.
		string output = Map(Player("current_zone", 2), "tap Level9;frames 2;show;tap m_ChangeAvatar;wait 1;show");
		Assert.Contains("CharacterUpgradePopup(Clone)/m_NewCharacter_01: Robot", output);
		Assert.Contains("scene: StoreMyCharactersScene", output);
		string data = Player("current_zone", 2);
		// Continuing from the same popup skips the upgrade and opens the race's challenge screen.
		Assert.Contains("scene: ChallengeScene", Map(data, "tap Level9;frames 2;tap m_Continue;wait 1;show"));
		// Level 10 raises no upgrade popup for this character.
		Assert.DoesNotContain("CharacterUpgradePopup", Map(data, "tap Level10;frames 2;show"));
	}

	[Fact]
	public void LevelTapWithoutEnergyOffersTheRefillElseOpensTheRace()
	{
		// The free first refill is marked as used, so the popup offers only the paid refill and
		// the race stays closed.
		string output = Map(Player("current_energy", 0, "is_firsttime_refill_done", 1), "tap Level2;frames 2;show");
		Assert.Contains("LowEnergyPopup(Clone)/m_Header: Out of Energy!", output);
		Assert.DoesNotContain("scene: ChallengeScene", output);
		// MapHere runs with the default energy, which is enough to race.
		ZoneSelectionScene map = MapHere(Player());
		Program.Command("tap Level2");
		// At full energy the fifth point, index 4, starts fading as it is spent on the race.
		Assert.True(map.m_hud.m_energyBar.m_EnergyPointsList[4].GetComponent<TweenAlpha>().enabled);
		Program.Command("wait 1");
		Assert.Equal("ChallengeScene", Application.loadedLevelName);
		// The tapped level is handed to the game manager before the challenge scene loads.
		Assert.Equal(2, GameManager.Instance.m_CurrentLevel.LevelNumber);
	}

	[Fact]
	public void LockedLevelOpensForGemsOrOffersTheGemStore()
	{
		string data = Player();
		// Unlocks level 8 for gems at 5 apiece, starting from 20 gems, so 15 remain.
		string output = Map(data, "tap Level8;frames 2;show;tap m_UnlockRaceButton;frames 2;show");
		Assert.Contains("m_RaceLockedPopup/m_UnlockRaceGemsCount: 5", output);
		// Only the last printed screen is checked, since the first one still shows the lock.
		Assert.DoesNotContain("Level8/m_LockIcon", Run.LastScreen(output));
		Assert.Equal(15, Run.Saved(data).GetInt("current_gems"));
		// 3 gems against a price of 5 leaves the player 2 short, and OK on that message opens the
		// gem store.
		output = Map(Player("current_gems", 3), "tap Level8;frames 2;tap m_UnlockRaceButton;frames 2;show;tap m_OkButton;wait 1;show");
		Assert.Contains("m_Popup/m_Message: Out of gems.\\n\\nYou need to purchase 2 more gems.", output);
		Assert.Contains("scene: StoreInAppItemsScene", output);
	}

	[Fact]
	public void FirstZoneUnlockIsFreeAndItsAwardPaysOnce()
	{
		string data = Player();
		// The first zone unlock is free. Its award button then pays 500 coins and moves the player
		// to zone 2.
		string output = Map(data, "tap m_NextButton;show;tap Zone2/LockPopup/FinishButtonPanel/m_FinishButton;frames 3;show;tap m_AwardButton;wait 2");
		Assert.Contains("Zone2/LockPopup/FinishButtonPanel/m_UnlockNow: Unlock for free", output);
		Assert.Contains("CoinsRewardPopup(Clone)/m_AwardCount: 500", output);
		LocalStorage saved = Run.Saved(data);
		// 4321 coins of the returning player + 500 award = 4821, and the gems stay at 20 because
		// nothing was charged.
		Assert.Equal(4821, saved.GetInt("coins"));
		Assert.Equal(20, saved.GetInt("current_gems"));
		Assert.Equal(2, saved.GetInt("current_zone"));
		// A second visit finds zone 2 open and raises no award popup, so the award cannot be
		// collected twice.
		output = Map(data, "show");
		Assert.Contains("Zone2/Level9/m_LevelNumber: 9", output);
		Assert.DoesNotContain("CoinsRewardPopup", output);
	}

	[Fact]
	public void ZoneWithItsTrophiesStartsTheTimerAndGemsOpenItAtOnce()
	{
		// 25 trophies pass the 20 needed. The free first unlock is marked as used, so the paid
		// paths are what gets shown.
		string data = Player("current_trophies", 25, "is_firsttime_world_unlock_done", 1, "current_gems", 40);
		// The first finish tap starts the one-hour timer. The second offers a gem unlock, and OK
		// confirms it.
		string output = Map(data, "show;tap Zone2/LockPopup/m_FinishButton;frames 2;show;tap Zone2/LockPopup/m_FinishButton;frames 2;show;tap m_OkButton;frames 3;show");
		Assert.Contains("Zone2/LockPopup/m_DescriptionLabel: You can unlock this world now.", output);
		Assert.Contains("Yay! Zone 2 has been unlocked and is now ready!", output);
		Assert.Contains("Zone2/LockPopup/m_TrophiesCount: 01h:00m:00s", output);
		Assert.Contains("m_Popup/m_Message: Are you sure you want to unlock this zone using gems?", output);
		Assert.Contains("CoinsRewardPopup(Clone)/m_AwardCount: 500", output);
		LocalStorage saved = Run.Saved(data);
		// The gem unlock took 30 of the 40 gems.
		Assert.Equal(10, saved.GetInt("current_gems"));
		Assert.Equal(2, saved.GetInt("current_zone"));
	}

	[Fact]
	public void UnlockTimerCountsDownAndOpensTheZoneWhenItRunsOut()
	{
		// Halfway through the 60-minute timer.
		string data = Player("current_trophies", 25, "is_firsttime_world_unlock_done", 1, "zone_2_unlock_start", MinutesAgo(30));
		ZoneSelectionScene map = MapHere(data);
		WorldLockPopupScript popup = map.m_ZonesList[1].GetComponentInChildren<WorldLockPopupScript>();
		Assert.StartsWith("00h:", popup.m_TrophiesCount.text);
		// 30 of 60 minutes gives a progress of about 0.5.
		Assert.InRange(popup.m_ProgressBar.value, 0.49f, 0.51f);
		// Moves the start back past the hour, so the next frames find the timer expired.
		LocalStorage.Instance.SetString("zone_2_unlock_start", MinutesAgo(61));
		Play.Seconds(0.5f);
		// On expiry the map hides the lock popup, shows the award and advances the current zone.
		Assert.False(popup.gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("CoinsRewardPopup(Clone)"));
		Assert.Equal(2, ZoneManager.CurrentZoneNumber);
	}

	[Fact]
	public void AZoneWhoseTimerRanOutAwayFromTheMapOpensWithItsAwardOnTheNextVisitPaidOnce()
	{
		// 4000 / 60 minutes is about 66.7, past the hour, so the timer ran out while the map was
		// closed.
		string data = Player("current_trophies", 25, "is_firsttime_world_unlock_done", 1, "zone_2_unlock_start", MinutesAgo(4000 / 60.0));
		string output = Map(data, "wait 1;show;tap m_AwardButton;wait 2");
		Assert.Contains("CoinsRewardPopup(Clone)/m_AwardCount: 500", output);
		// The award is paid once on this visit: 4321 + 500.
		Assert.Equal(4821, Run.Saved(data).GetInt("coins"));
		output = Map(data, "wait 1;show");
		Assert.Contains("Zone2/Level9/m_LevelNumber: 9", output);
		Assert.DoesNotContain("CoinsRewardPopup", output);
		// The second visit shows zone 2 open and leaves the coins at 4821.
		Assert.Equal(4821, Run.Saved(data).GetInt("coins"));
	}

	[Fact]
	public void DailyRewardShowsTodaysSlotOfTheStreakAndPaysIt()
	{
		// One UTC day in seconds.
		int yesterday = Util.CurrentUTCTimestamp - 86400;
		// A two-day streak begun two days ago, with its last reward yesterday, so today continues
		// it.
		string data = Player("daily_reward_streak", 2, "daily_reward_last", yesterday, "daily_reward_start", yesterday - 86400);
		// Taps slot 2, today's third slot counting from 0.
		string output = Map(data, "show;tap m_RewardsList2/m_RewardButton;wait 2");
		Assert.Contains("DailyAwardsPopup(Clone)/m_RewardsList2/m_RewardBG: Button_Green", output);
		LocalStorage saved = Run.Saved(data);
		// 4621 - 4321 shows that the third slot paid 300 coins.
		Assert.Equal(4621, saved.GetInt("coins"));
		// Collecting today's reward raises the streak from 2 to 3.
		Assert.Equal(3, saved.GetInt("daily_reward_streak"));
	}

	[Fact]
	public void DailyStreakGrowsOnConsecutiveDaysAndBreaksAfterAMissedDay()
	{
		// Called only to reset the profile and storage.
		Player();
		int today = Util.CurrentUTCTimestamp;
		// The server's clock decides the day. A reward is owed on a day with none taken yet.
		Settings.ServerTimestamp = today - 86400;
		Assert.Equal(1, DailyRewardManager.GetDailyReward().StreakLength);
		// The same day asked again yields nothing.
		Assert.Null(DailyRewardManager.GetDailyReward());
		Settings.ServerTimestamp = today;
		// The next day continues the streak to 2.
		Assert.Equal(2, DailyRewardManager.GetDailyReward().StreakLength);
		Settings.ServerTimestamp = today + 2 * 86400;
		// A day skipped (today + 2 days after a reward on day − 1) starts over at 1, and the
		// stored streak follows.
		Assert.Equal(1, DailyRewardManager.GetDailyReward().StreakLength);
		Assert.Equal(1, DailyRewardManager.StreakLength);
		// A server time of -1 yields no reward.
		Settings.ServerTimestamp = -1;
		Assert.Null(DailyRewardManager.GetDailyReward());
	}

	[Fact]
	public void EnergyPopupRefillsForGemsAndAsksForTheGemStoreWhenShort()
	{
		// 25 minutes since the last refill at one point per 10 minutes adds 2 points, so energy is
		// 3 with 5 minutes into the next period.
		string data = Player("current_energy", 1, "is_firsttime_refill_done", 1, "last_energy_refill_time", MinutesAgo(25));
		string output = Map(data, "show;tap m_EnergyButton;frames 2;show;tap m_RefillButton;wait 1");
		Assert.Contains("EnergyBar/m_EnergyPointsList2: energy", output);
		Assert.DoesNotContain("EnergyBar/m_EnergyPointsList3: energy", output);
		Assert.Contains("LowEnergyPopup(Clone)/m_Header: Energy Partially Over!", output);
		// The timer shows the roughly five minutes left in the current period, as 4 or 5 whole
		// minutes depending on timing.
		Assert.Matches(@"LowEnergyPopup\(Clone\)/m_Timeremaining: [45]m :\d\ds", output);
		LocalStorage saved = Run.Saved(data);
		Assert.Equal(5, saved.GetInt("current_energy"));
		// Refilling to the 5-point maximum cost 10 of the 20 gems.
		Assert.Equal(10, saved.GetInt("current_gems"));
		// 5 gems fall short of the refill price, so the gem store is offered instead.
		output = Map(Player("current_energy", 0, "is_firsttime_refill_done", 1, "current_gems", 5), "tap m_EnergyButton;frames 2;tap m_RefillButton;frames 2;show;tap m_OkButton;wait 1;show");
		Assert.Contains("m_Popup/m_Message: You need more gems.\\n\\nWould you like to buy some?", output);
		Assert.Contains("scene: StoreInAppItemsScene", output);
	}

	[Fact]
	public void FirstRefillAtZeroEnergyIsFreeOnce()
	{
		string data = Player("current_energy", 0);
		string output = Map(data, "tap Level2;frames 2;show;tap m_RefillButton;wait 1");
		// With energy at 0 and no refill used yet, the first refill is free.
		Assert.Contains("m_RefillButton/m_RefillNow: Refill for free", output);
		LocalStorage saved = Run.Saved(data);
		Assert.Equal(5, saved.GetInt("current_energy"));
		// The free refill leaves the gems untouched.
		Assert.Equal(20, saved.GetInt("current_gems"));
		saved.SetInt("current_energy", 0);
		// SaveWithHash keeps the edited save valid on the next read. The free offer must not come
		// back.
		saved.SaveWithHash();
		Assert.DoesNotContain("Refill for free", Map(data, "tap Level2;frames 2;show"));
	}

	[Fact]
	public void EnergyRefillsAPointPerPeriodUpToTheMaximum()
	{
		string data = Player("current_energy", 1, "last_energy_refill_time", MinutesAgo(25));
		MapHere(data);
		// At one point per 10 minutes, 25 minutes give 1 + 2 = 3.
		Assert.Equal(3, PlayerProfile.CurrentEnergyPoints);
		// The 5 leftover minutes carry over: the refill time moves forward by whole periods, not
		// to now.
		Assert.InRange((DateTime.Now - PlayerProfile.LastEnergyRefillTime).TotalMinutes, 4.9, 5.1);
		// Three hours is more than enough periods to pass the maximum.
		PlayerProfile.LastEnergyRefillTime = DateTime.Now.AddHours(-3);
		Play.Seconds(0.1f);
		Assert.Equal(PlayerProfile.MaxEnergyPoints, PlayerProfile.CurrentEnergyPoints);
		// Once energy is full, the refill time is reset to now instead of carrying the surplus.
		Assert.InRange((DateTime.Now - PlayerProfile.LastEnergyRefillTime).TotalMinutes, 0, 0.1);
	}

	[Fact]
	public void ZoneOpensByTrophiesThenTimerOrByGemsWithTheZonesBeforeIt()
	{
		// Trophies enough for zone 2 but not for zone 3.
		Player("current_trophies", 25);
		ZoneInfo zone2 = ZoneManager.AllZones[1];
		ZoneInfo zone3 = ZoneManager.AllZones[2];
		// Zone 2 has reached its trophies but has not started opening.
		Assert.True(zone2.IsRecentlyUnlocked);
		Assert.False(zone2.IsUnlocked);
		Assert.False(zone3.IsRecentlyUnlocked);
		// 45 minutes into the 60-minute timer leaves 900 seconds (899 once a second has ticked).
		zone2.StartUnlocking(DateTime.Now.AddMinutes(-45));
		Assert.True(zone2.IsUnlocked);
		Assert.False(zone2.IsPlayable);
		Assert.InRange(zone2.TimeRemainingToPlay, 899, 900);
		Assert.Equal(1, ZoneManager.CurrentZoneNumber);
		// Timer done, so the player is in zone 2. The zone stays unplayable until its award is
		// redeemed.
		zone2.StartUnlocking(DateTime.Now.AddHours(-2));
		Assert.False(zone2.IsPlayable);
		Assert.Equal(2, ZoneManager.CurrentZoneNumber);
		zone2.RedeemUnlockAward();
		Assert.True(zone2.IsPlayable);
		// Gems open zone 3 at once, which also takes the current zone to 3.
		zone3.UnlockImmediately();
		Assert.Equal(3, ZoneManager.CurrentZoneNumber);
		// A cost of 50 against 20 gems leaves the balance at -30.
		Assert.Equal(20 - 50, PlayerProfile.CurrentGems);
		zone3.RedeemUnlockAward();
		zone3.RedeemUnlockAward();
		// 4321 starting coins + 500 from zone 2 + 1000 from zone 3. Redeeming zone 3 twice pays it
		// once.
		Assert.Equal(4321 + 500 + 1000, PlayerProfile.Coins);
		// Level 24, as the current level after zone 3 opens.
		Assert.Equal(24, ZoneManager.CurrentLevelNumber);
	}

	[Fact]
	public void OfferGivesItsCharacterAfterTheLoginAndBackLeadsToTheMenu()
	{
		string data = Player();
		// Signing in from the offer popup gives the character and opens the character store.
		string output = Map(data, "tap m_OfferButton;frames 2;show;tap OfferPopup(Clone)/m_FacebookLoginButton;frames 3;wait 1;show");
		Assert.Contains("OfferPopup(Clone)/m_Message: Connect with Facebook and get Pirate for free!", output);
		Assert.Contains("scene: StoreMyCharactersScene", output);
		// Owned characters are saved as a pipe-terminated list, so the new one appears with its
		// separator.
		Assert.Contains("Pirate|", Run.Saved(data).GetString("characters_owned"));
		// The back button on the map returns to the main menu.
		Assert.Matches("(?s)scene: ZoneSelectionScene.*scene: MainMenu", Run.Example(data, "tap m_PlayButton;wait 1;show;tap ZoneSelectionScene/m_BackButton;wait 1;show"));
	}

	[Fact]
	public void RateUsShowsEverySoManyRaces()
	{
		// Puts the race count at the rate-us frequency, so opening the map shows the prompt.
		Settings.RaceCount = Settings.RateUsFrequency;
		try
		{
			MapHere(Player());
			Assert.NotNull(GameObject.Find("RateUsPrefab(Clone)"));
		}
		finally
		{
			// The count is a static setting, so it is put back for the tests that follow.
			Settings.RaceCount = 0;
		}
	}
}

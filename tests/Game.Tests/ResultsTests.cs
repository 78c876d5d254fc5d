/*
 * Drives level-1 races through game commands and single frames until the WinningScreen scene
 * loads, then checks the results screen, the saved stats rows, the profile totals and the ad slot
 * rotation. Race prepares a returning player through RaceTests, opens the challenge screen, taps
 * Play and hands over to Finish, which steps frames, can touch inside an x window and calls a
 * watcher every frame. Watchers read HUD text, or overwrite the race's GameStats so the results
 * show the new values. The tests share static game state, namely GameManager.Instance,
 * PlayerProfile, PlayerPrefs' "AdDisplayIndex" and AndroidJavaObject.installedPackages. One test
 * runs the example as a separate process through Run.Example.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The results screen after a race (WinningScreen), run as a user runs it: the podium and the race's
/// rewards, the coins' details, replaying or going on, the ads between races, and the share, rate and
/// video buttons; and the rules they rest on: the trophies per place and the ad slots' rotation.
/// </summary>
public class ResultsTests
{
	/// <summary>
	/// Package names that the tests add to AndroidJavaObject.installedPackages, which changes the
	/// slots the ad rotation picks, as traced in the rotation test.
	/// </summary>
	const string DragonVale = "com.velvevan.android.dragonvale";
	const string NinJumpDash = "com.velvevan.njdash";

	static MenuScript Results()
	{
		// Read through the singleton, so it is only meaningful after the WinningScreen scene has
		// loaded.
		return MenuScript.instance;
	}

	// Runs the race on to the results screen; with a boost, a touch at the first raised platform takes its
	// speed boost, which wins. Each frame's screen goes to the watcher.
	static void Finish(bool boost, System.Action watch = null)
	{
		// The 3000-frame cap turns a race that never ends into a failed scene assertion rather
		// than an endless loop.
		for (int frame = 0; frame < 3000 && Application.loadedLevelName != "WinningScreen"; frame++)
		{
			PlayerController player = GameManager.Instance.m_IngameHumanPlayer;
			// A touch command is sent on every frame the player spends between x 450 and 460, not
			// just the first.
			if (boost && player != null && player.transform.position.x > 450f && player.transform.position.x < 460f)
				Program.Command("touch");
			// The watcher runs before the frame is stepped, so its last call sees the final frame
			// before the scene changes.
			if (watch != null)
				watch();
			Engine.Frame();
		}
		// Two more frames give the results screen time to set itself up before the callers assert
		// on it.
		Engine.Frames(2);
		Assert.Equal("WinningScreen", Application.loadedLevelName);
	}

	// A returning player's race on level 1 (Sam, with Santa), from its challenge screen.
	static void Race(bool boost, System.Action watch = null)
	{
		RaceTests.ReturningRacer();
		ZoneManager.GetLevelInfoByLevelNumber(1).Zone.PowerIntroShown = true;
		RaceTests.ChallengeScreen(1);
		Program.Command("tap m_PlayButton");
		Finish(boost, watch);
	}

	[Fact]
	public void AWonRaceShowsThePodiumPaysTrophiesAndCoinsCountsThemUpTicksItsChallengesAndSavesTheRows()
	{
		string notice = null, finishTime = null;
		// The watcher keeps overwriting both values while the challenge notifier is visible, so
		// they end up holding its last shown state, and the timer text must then equal
		// m_TimeTaken.
		Race(true, delegate
		{
			HUDManager hud = HUDManager.Instance;
			if (hud != null && hud.m_ChallengeNotifier.gameObject.activeSelf)
			{
				notice = hud.m_ChallengeNotifier.m_ChallengeText.text;
				finishTime = hud.m_TimerUi.text;
			}
		});
		MenuScript results = Results();
		// Sorting by ending_pos makes rows[i] the racer in place i + 1, matching the podium label
		// index.
		List<Dictionary<string, object>> rows = Database.Query("SELECT player_name, ending_pos, coins_earned_in_race, gems_earned, challenges_completed FROM stats ORDER BY ending_pos");
		Assert.Equal(4, rows.Count);
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal((long)(i + 1), rows[i]["ending_pos"]);
			// A podium name puts each space on a new line.
			Assert.Equal(((string)rows[i]["player_name"]).Replace(" ", System.Environment.NewLine), results.m_PlayerNames[i].text);
		}
		Assert.Equal("Sam", rows[0]["player_name"]);
		Assert.Equal(100L, rows[0]["coins_earned_in_race"]);
		Assert.Equal("Win,Fast,Collector", rows[0]["challenges_completed"]);
		Assert.Equal(2L, rows[0]["gems_earned"]);
		Assert.Equal("SantaWin", results.m_PlayersAnimatedSprite[0].CurrentClip.name);
		Assert.EndsWith("Lose", results.m_PlayersAnimatedSprite[3].CurrentClip.name);
		Assert.Equal("Earn 100 coins on this level", notice);
		Assert.Equal(finishTime, results.m_TimeTaken.text);

		// 5 trophies for first place, plus 2 for the Win challenge, gives 7 in total, the same 5 +
		// 2 as in the trophy test.
		Assert.Equal("5", results.m_FirstPlaceTrophy.text);
		Assert.Equal("7", results.m_TotalTrophiesLabel.text);
		Assert.Equal(7, PlayerProfile.CurrentTrophies);
		Assert.Equal("100", results.m_TotalCoinsLabel.text);
		// The returning player starts with 4321 coins, and 4321 + 100 = 4421.
		Assert.Equal(4421, PlayerProfile.Coins);
		UILabel counted = results.GetComponentInChildren<GameOverRewardsPopup>().m_TrophiesEarned;
		// The rewards popup counts its figures up over time, so the final "+100" appears only
		// after the two seconds below.
		Assert.NotEqual("+100", counted.text);
		Play.Seconds(2f);
		Assert.Equal("+100", counted.text);
		Assert.Same(results.m_CoinCounting, results.GetComponent<AudioSource>().lastOneShot);

		List<UIChallengeItem> challenges = results.m_ChallengesList;
		Assert.Equal("popup_correct", challenges[0].m_TickMark.spriteName);
		Assert.Equal(1f, challenges[0].m_TickMark.color.a);
		Assert.Equal("popup_correct", challenges[1].m_TickMark.spriteName);
		Assert.Equal("popup_correct", challenges[2].m_TickMark.spriteName);
	}

	[Fact]
	public void TheOthersSavedTimesAreTheRacesTimePlusHowFarBehindThePlayerTheyAreAsItBoardsTheShip()
	{
		// The racers' distances behind the player, as they are on the frame before it boards.
		Dictionary<string, float> behind = new Dictionary<string, float>();
		// Dividing the distance by the game's move speed turns it into seconds behind, and each
		// frame overwrites the entry, so the last value is the one from just before boarding.
		Race(true, delegate
		{
			PlayerController player = GameManager.Instance.m_IngameHumanPlayer;
			if (player == null)
				return;
			foreach (PlayerController racer in GameManager.Instance.m_InGamePlayers)
				behind[racer.m_sPlayerName] = (player.transform.position.x - racer.transform.position.x) / GameManager.Instance.m_fGameMoveSpeed;
		});
		List<Dictionary<string, object>> rows = Database.Query("SELECT player_name, player_time FROM stats ORDER BY ending_pos");
		float time = System.Convert.ToSingle(rows[0]["player_time"]);
		for (int i = 1; i < rows.Count; i++)
		{
			float racerTime = System.Convert.ToSingle(rows[i]["player_time"]);
			// Saved times never decrease with place.
			Assert.True(racerTime >= System.Convert.ToSingle(rows[i - 1]["player_time"]));
			// Each racer's time must be the winner's time plus its distance in seconds, within
			// 0.05.
			Assert.InRange(racerTime - time - behind[(string)rows[i]["player_name"]], -0.05f, 0.05f);
		}
	}

	[Fact]
	public void TheCoinsDetailsPopupListsWhereTheRacesCoinsCameFrom()
	{
		// Overwriting the breakdown on every frame means the race ends with these values; hits and
		// deaths are stored as negatives.
		Race(false, delegate
		{
			GameStats stats = GameManager.Instance.m_HumanStats;
			if (stats == null)
				return;
			stats.coins_earned_powers_collected = 30;
			stats.coins_earned_early_completion = 20;
			stats.coins_earned_opponents_hit = 15;
			stats.coins_earned_hit_by_opponents = -10;
			stats.coins_earned_deaths = -5;
		});
		MenuScript results = Results();
		Program.Command("tap m_CoinsDetailsButton");
		Assert.True(results.m_CoinsPopup.activeSelf);
		// The coins popup hides the bottom buttons while it is open, and OK brings them back.
		Assert.False(results.m_BottomCenter.activeSelf);
		UILabel[] details = { results.m_CoinsPowerCollected, results.m_CoinsEarlyCompletion, results.m_CoinsOpponentHit, results.m_CoinsHitsByOpponent, results.m_CoinsDeaths };
		Assert.Equal(new string[] { "30", "20", "15", "-10", "-5" }, System.Array.ConvertAll(details, l => l.text));
		Play.Seconds(2f);
		GameOverRewardsPopup rewards = results.GetComponentInChildren<GameOverRewardsPopup>();
		UILabel[] counted = { rewards.m_PowersCollected, rewards.m_EarlyCompletion, rewards.m_OpponentsHit, rewards.m_HitByOpponents, rewards.m_Deaths };
		// Non-negative counted values gain a "+" prefix, while negatives keep their own sign.
		Assert.Equal(new string[] { "+30", "+20", "+15", "-10", "-5" }, System.Array.ConvertAll(counted, l => l.text));
		Program.Command("tap m_CoinsPopupOkButton");
		Assert.False(results.m_CoinsPopup.activeSelf);
		Assert.True(results.m_BottomCenter.activeSelf);
		Program.Command("tap m_BackButton");
		Assert.False(rewards.gameObject.activeSelf);
	}

	[Fact]
	public void PlayAgainSpendsOneEnergyAndRestartsTheLevelWithNoEnergyTheLowEnergyPopupsOkGoesToTheMap()
	{
		Race(true);
		// With both packages installed, the replay below leaves AdDisplayIndex at 0.
		AndroidJavaObject.installedPackages.AddRange(new string[] { DragonVale, NinJumpDash });
		int energy = PlayerProfile.CurrentEnergyPoints;
		Program.Command("tap m_PlayAgainButton");
		Play.Seconds(1f);
		Assert.Equal("Woodland1", Application.loadedLevelName);
		Assert.Equal(energy - 1, PlayerProfile.CurrentEnergyPoints);
		Assert.Equal(0, PlayerPrefs.GetInt("AdDisplayIndex"));
		Finish(true);
		// At zero energy, Play Again stays on the results screen and opens the low-energy popup
		// instead of loading the level.
		PlayerProfile.CurrentEnergyPoints = 0;
		Program.Command("tap m_PlayAgainButton");
		Assert.True(Results().m_LowEnergyPopup.activeSelf);
		Assert.False(Results().m_BottomCenter.activeSelf);
		Assert.Equal("WinningScreen", Application.loadedLevelName);
		Program.Command("tap m_LowEnergyOkButton");
		Play.Seconds(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		// The map shows its own low-energy popup on arrival.
		Assert.True(((ZoneSelectionScene)UnityEngine.Object.FindObjectOfType(typeof(ZoneSelectionScene))).m_LowEnergyPopup.gameObject.activeSelf);
		// Going to the map empties the lobby.
		Assert.Empty(GameManager.Instance.m_LobbyPlayers);
	}

	[Fact]
	public void BetweenRacesADfpSlotMovesOnToTheReplayAndAPlayableAdSlotPushesTheAdWhoseCloseGoesToTheMap()
	{
		Race(true);
		// Starting from DFP_1, the replay moves the rotation one slot on to NJDASH_EYES, and Next
		// from that slot loads the playable ad scene and moves on to DFP_2.
		PlayerPrefs.SetInt("AdDisplayIndex", AdManagerScript.AD_DFP_1);
		int energy = PlayerProfile.CurrentEnergyPoints;
		Program.Command("tap m_PlayAgainButton");
		Play.Seconds(1f);
		Assert.Equal("Woodland1", Application.loadedLevelName);
		Assert.Equal(energy - 1, PlayerProfile.CurrentEnergyPoints);
		Assert.Equal(AdManagerScript.AD_NJDASH_EYES, PlayerPrefs.GetInt("AdDisplayIndex"));
		Finish(true);
		Program.Command("tap m_PlayNextButton");
		Play.Seconds(1f);
		Assert.Equal("AdStartScene", Application.loadedLevelName);
		Assert.Equal(GameState.InteractiveNinjaAd, GameManager.Instance.m_GameState);
		Assert.Equal(AdManagerScript.AD_DFP_2, PlayerPrefs.GetInt("AdDisplayIndex"));
		Program.Command("tap CloseButton");
		Play.Seconds(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
	}

	[Fact]
	public void TheFirstRacesButtonsReachTheRatingVideoAndShareStandInsAndNextGoesToTheMainMenu()
	{
		// Commands are separated by ";". The touch at 5.6 seconds and the 12-second wait end the
		// first race, and each button then prints a bracketed line that the asserts below match.
		string output = Run.Example(Play.Fresh(), "tap m_TestRunButton;wait 5.6;touch;wait 12;tap m_RateUsButton;tap m_EveryplaysButton;tap m_EmailShareButton;tap m_FacebookShareButton;wait 1;tap m_PlayNextButton;wait 2;show");
		Assert.Contains("[Rate us] the store's rating page would open", output);
		Assert.Contains("[Everyplay] no video recorded to share (rank 1)", output);
		Assert.Contains("[Mail] share request", output);
		Assert.Contains("[Facebook] share dialog for Player", output);
		Assert.Contains("scene: MainMenu", output);
	}

	[Fact]
	public void ARaceAwardsTheLevelsTrophiesForPlacesOneToThreeAndAChallengesTrophiesOnce()
	{
		RaceTests.Storage();
		List<string> announced = new List<string>();
		Messenger.AddListener<ChallengeInfo>("ChallengeCompleted", c => announced.Add(c.Name));
		// Places 1 to 4 earn 5, 3, 1 and 0 trophies. The first win adds 2 for the Win challenge,
		// but the repeated first place earns only 5, and "Win" is announced just once.
		int[] trophies = { 5 + 2, 3, 1, 0, 5 };
		int[] places = { 1, 2, 3, 4, 1 };
		for (int i = 0; i < places.Length; i++)
		{
			GameStats row = new GameStats();
			row.level_number = 1;
			row.ending_pos = places[i];
			row.player_time = 30f;
			int before = PlayerProfile.CurrentTrophies;
			// Each call gets a one-row list holding only that race's player.
			GameStats.HandleGameOver(new List<GameStats> { row });
			Assert.Equal(trophies[i], PlayerProfile.CurrentTrophies - before);
			Assert.Equal(trophies[i], row.TotalTrophiesEarned);
		}
		Assert.Equal(new string[] { "Win" }, announced.ToArray());
	}

	// The slot after each of the given ones, as the rotation moves on.
	static int[] NextSlots(params int[] slots)
	{
		int[] next = new int[slots.Length];
		for (int i = 0; i < slots.Length; i++)
		{
			// The slot is set in the pref, then moved on, then read back, so each entry is
			// independent of the previous one.
			PlayerPrefs.SetInt("AdDisplayIndex", slots[i]);
			AdManagerScript.SetNextShowAd();
			next[i] = AdManagerScript.AdToShow();
		}
		return next;
	}

	[Fact]
	public void TheAdSlotsRotateInOrderAndSkipTheCrossPromotionOfAnInstalledApp()
	{
		Play.Game(Run.ReturningPlayer(), "MainMenu");
		int[] all = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		// With nothing installed, slot i moves to (i + 1) mod 10.
		Assert.Equal(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 }, NextSlots(all));
		AndroidJavaObject.installedPackages.Add(DragonVale);
		// With the first package installed, 3 goes to 6 instead of 4 and 9 goes to 2 instead of 0,
		// while starting at 4 or 0 still moves by one.
		Assert.Equal(new int[] { 1, 2, 3, 6, 5, 6, 7, 8, 9, 2 }, NextSlots(all));
		AndroidJavaObject.installedPackages.Add(NinJumpDash);
		// With both installed, 1, 3, 5, 7 and 9 go to 4, 6, 8, 0 and 2.
		Assert.Equal(new int[] { 1, 4, 3, 6, 5, 8, 7, 0, 9, 2 }, NextSlots(all));
		AndroidJavaObject.installedPackages.Remove(DragonVale);
		// With only the second installed, 3 goes back to 4 and 9 to 0, while 1, 5 and 7 still go
		// to 4, 8 and 0.
		Assert.Equal(new int[] { 1, 4, 3, 4, 5, 8, 7, 0, 9, 0 }, NextSlots(all));

		// Showing the ad from NJDASH_EYES lands on the map and leaves DFP_2 as the next slot.
		PlayerPrefs.SetInt("AdDisplayIndex", AdManagerScript.AD_NJDASH_EYES);
		AdManagerScript.ShowAd();
		Play.Seconds(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		Assert.Equal(AdManagerScript.AD_DFP_2, AdManagerScript.AdToShow());
	}
}

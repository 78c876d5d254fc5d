/*
 * Drives the game's playable ad end to end and checks what it shows, pays and loads. Each test
 * either opens a scene with a chosen profile through Play.Game and then steps it with
 * Program.Command and Engine.Wait, reading the ad's state through the controller that Ad() finds,
 * or hands a semicolon-separated command script to Run.Example and checks the printed text of each
 * show step. The challenge test builds Challenge objects directly, and the spawn test calls
 * SpawnEnemy through SendMessage without starting a run.
 */
using System.Collections.Generic;
using InteractiveAdWidget;
using UnityEngine;
using Xunit;

/// <summary>
/// The playable ad: its challenges, the countdown, the run, the result and install clips, and where
/// closing it leads.
/// </summary>
public class AdTests
{
	static InteractiveNinjaAdController Ad()
	{
		// Gives the first active controller in the loaded scene, or null when the ad scene is not
		// up, so callers must have reached AdStartScene first.
		return (InteractiveNinjaAdController)Object.FindObjectOfType(typeof(InteractiveNinjaAdController));
	}

	// A returning player's menu, from which the ad is shown as the game shows it (an ad slot of the
	// mini game, whose app is not installed).
	static void ShowAdFromMenu()
	{
		Play.Game(Run.ReturningPlayer(), "MainMenu");
		PlayerPrefs.SetInt("AdDisplayIndex", AdManagerScript.AD_NJDASH_EYES);
		AdManagerScript.ShowAd();
		Engine.Wait(1f);
	}

	[Fact]
	public void PopupShowsARunAndAJumpChallengeAndCloseGoesBack()
	{
		ShowAdFromMenu();
		Assert.Equal("AdStartScene", Application.loadedLevelName);
		ChallengeItem[] items = Ad().ChallengesPopup.ChallengeItems;
		Assert.Matches(@"^Run \d+ meters\.$", items[0].Label.text);
		Assert.Matches(@"^\d+ Bonus Run$", items[1].Label.text);
		Assert.Equal(Settings.RewardValueForCoverDistance.ToString(), items[0].RewardValueLabel.text);
		Assert.Equal(Settings.RewardValueForBonusRun.ToString(), items[1].RewardValueLabel.text);
		Program.Command("tap CloseButton");
		Engine.Wait(1f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TryCountsDownThenTheRunCountsAndEnemiesCome()
	{
		string output = Run.Example(Play.Fresh(), "tap PlayButton;frames 2;show;wait 1;show;wait 1;show;wait 2;show;wait 6;show", null, "AdStartScene");
		// Splitting on the scene header leaves the text before the first show at index 0, so
		// shows[n] is read as the nth show: the countdown's three, two and one a second apart,
		// then shows[4] two seconds after "one" and shows[5] six seconds after that.
		string[] shows = output.Split("scene: AdStartScene");
		Assert.Contains("CountDownImage: three", shows[1]);
		Assert.Contains("CountDownImage: two", shows[2]);
		Assert.Contains("CountDownImage: one", shows[3]);
		int early = Distance(shows[4]), later = Distance(shows[5]);
		// Over the six seconds between the two shows the distance must grow by more than 150, an
		// average above 25 per second.
		Assert.True(later > early + 150, early + " then " + later);
		// No touch is sent in the script, so the count stays at 0, while at least one enemy, bird
		// or shield sprite must already be listed.
		Assert.Contains("Bonus Run : 0", shows[5]);
		Assert.Matches(@"sprite [^\n]*(Enemy\(Clone\): enemy|Bird: bird|Shield: shield)", shows[5]);
	}

	static int Distance(string show)
	{
		System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(show, @"DistanceLabel: Run : (\d+) M");
		Assert.True(m.Success, show);
		return int.Parse(m.Groups[1].Value);
	}

	[Fact]
	public void DeathWithBothChallengesMetShowsTheWinAndPaysBothRewards()
	{
		Play.Game(Play.Fresh(), "AdStartScene");
		InteractiveNinjaAdController ad = Ad();
		Program.Command("tap PlayButton");
		// 3.5 seconds covers the countdown that the previous test sees step by step at a second a
		// step, so the run is under way before its counters are forced high enough to meet both
		// challenges.
		Engine.Wait(3.5f);
		ad.Ninja.distance = 5000f;
		ad.Ninja.iCollectPowerUpCount = 5;
		Assert.True(Play.Until(() => ad.m_WinAnimation.activeSelf, 60));
		Assert.False(ad.m_LoseAnimation.activeSelf);
		// A fresh profile is expected to hold 1000 coins, so each reward must be paid exactly
		// once: 1000 + RewardValueForCoverDistance + RewardValueForBonusRun.
		Assert.Equal(1000 + Settings.RewardValueForCoverDistance + Settings.RewardValueForBonusRun, PlayerProfile.Coins);
		Assert.True(ad.ChallengesPopup.ChallengeItems[0].TickMark.enabled);
		Assert.True(ad.ChallengesPopup.ChallengeItems[1].TickMark.enabled);
	}

	[Fact]
	public void ALossOffersSkipAndRetryOnceThenMovesOnToInstallByItself()
	{
		// Forty seconds without a touch is expected to end the run in a loss; after Retry the
		// distance starts again below 10, and a second loss goes straight to the install clip with
		// no Skip or Retry.
		string output = Run.Example(Play.Fresh(), "tap PlayButton;wait 40;show;tap Retry;frames 2;show;wait 40;show", null, "AdStartScene", 1);
		string[] shows = output.Split("scene: AdStartScene");
		Assert.Contains("LoseAnimation/Skip/Label: Skip", shows[1]);
		Assert.Contains("LoseAnimation/Retry/Label: Retry", shows[1]);
		Assert.True(Distance(shows[2]) < 10);
		Assert.Contains("InstallAnimation/m_lbl_TotalRank: 255,370", shows[3]);
		Assert.DoesNotContain("LoseAnimation", shows[3]);
	}

	[Fact]
	public void SkipThenInstallOpensTheStorePageAndClosesTheAd()
	{
		string output = Run.Example(Play.Fresh(), "tap PlayButton;wait 40;tap Skip;frames 2;show;tap Install;wait 1;show", null, "AdStartScene", 1);
		string[] shows = output.Split("scene: AdStartScene");
		Assert.Contains("InstallAnimation/Install/Label: Install", shows[1]);
		// The store page shows up only as the line the OpenURL stub prints, so it is searched for
		// in the whole output rather than in one show.
		Assert.Contains("[Application.OpenURL] https://play.google.com/store/apps/details?id=com.example.minigame", output);
		Assert.Contains("PlayButtonLabel: try", shows[2]);
		Assert.DoesNotContain("InstallAnimation", shows[2]);
	}

	[Fact]
	public void ClosingAfterARaceReplaysForOneEnergyOrGoesBackToTheMap()
	{
		Play.Game(Run.ReturningPlayer(), "MainMenu");
		GameManager.Instance.didStartAdAfterRace = true;
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.m_CurrentGamePlayLevelNumber = 3;
		PlayerPrefs.SetInt("AdDisplayIndex", AdManagerScript.AD_NJDASH_EYES);
		AdManagerScript.ShowAd();
		Engine.Wait(1f);
		Program.Command("tap CloseButton");
		Engine.Wait(1f);
		// With didStartAdAfterRace set, closing costs exactly one energy point and restarts the
		// race at level 3, whose scene the test expects to be Woodland3.
		Assert.Equal(PlayerProfile.MaxEnergyPoints - 1, PlayerProfile.CurrentEnergyPoints);
		Assert.Equal(GameState.GamePlay, GameManager.Instance.m_GameState);
		Assert.Equal("Woodland3", Application.loadedLevelName);

		// didStartAdAfterRace is still set from above; with didTapNextAfterRace also set, closing
		// goes to zone selection instead, and the energy staying at MaxEnergyPoints - 1 shows no
		// second point is taken.
		GameManager.Instance.didTapNextAfterRace = true;
		GameManager.Instance.m_GameState = GameState.Menu;
		PlayerPrefs.SetInt("AdDisplayIndex", AdManagerScript.AD_NJDASH_EYES);
		AdManagerScript.ShowAd();
		Engine.Wait(1f);
		Program.Command("tap CloseButton");
		Engine.Wait(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		Assert.Equal(PlayerProfile.MaxEnergyPoints - 1, PlayerProfile.CurrentEnergyPoints);
	}

	static Challenge Goal(string type, int target)
	{
		// Builds the dictionary Challenge reads: "ct" names the type, "g" holds the target as a
		// long and "r" is 50 in every goal.
		Dictionary<string, object> json = new Dictionary<string, object>();
		json["ct"] = type;
		json["g"] = (long)target;
		json["r"] = 50L;
		return new Challenge(json);
	}

	[Fact]
	public void ChallengesCheckTheirGoalsAndSayHowFarShort()
	{
		string missed;
		Challenge run = Goal("run", 500);
		Assert.Equal("Run 500 meters.", run.Text);
		Assert.True(run.ReachedGoalForDistance(500f, out missed));
		// 499.6 of 500 misses by 0.4, reported with two decimals, while 380 misses by 120,
		// reported as a whole number; a run challenge is never met by jumps.
		Assert.False(run.ReachedGoalForDistance(499.6f, out missed));
		Assert.Equal("You fell short by 0.40 meters", missed);
		run.ReachedGoalForDistance(380f, out missed);
		Assert.Equal("You fell short by 120 meters", missed);
		Assert.False(run.ReachedGoalForJumps(99));
		Challenge jump = Goal("jump", 3);
		Assert.Equal("3 Bonus Run", jump.Text);
		Assert.False(jump.ReachedGoalForDistance(9999f));
		// 1 of 3 jumps leaves 2, written "jumps", and 2 of 3 leaves 1, written "jump"; an
		// unrecognised type such as "swim" yields UNKNOWN.
		Assert.False(jump.ReachedGoalForJumps(1, out missed));
		Assert.Equal("You fell short by 2 jumps", missed);
		jump.ReachedGoalForJumps(2, out missed);
		Assert.Equal("You fell short by 1 jump", missed);
		Assert.True(jump.ReachedGoalForJumps(3));
		Assert.Equal(Challenge.ChallengeType.UNKNOWN, Goal("swim", 1).Type);
	}

	[Fact]
	public void ShieldsNeverSpawnTwiceInARow()
	{
		Play.Game(Play.Fresh(), "AdStartScene");
		InteractiveNinjaAdController ad = Ad();
		for (int i = 0; i < 3000; i++)
			ad.SendMessage("SpawnEnemy");
		List<string> spawned = new List<string>();
		foreach (Transform child in ad.transform)
		{
			if (child.name == "Shield" || child.name == "Bird" || child.name == "Enemy(Clone)")
				spawned.Add(child.name);
		}
		// Every SpawnEnemy call is expected to add exactly one child with one of these three
		// names, and requiring over 50 shields keeps the no-repeat check from passing just because
		// shields are rare.
		Assert.Equal(3000, spawned.Count);
		Assert.True(spawned.FindAll(n => n == "Shield").Count > 50);
		for (int i = 1; i < spawned.Count; i++)
			Assert.False(spawned[i] == "Shield" && spawned[i - 1] == "Shield", "two shields in a row at " + i);
	}

	[Fact]
	public void ATouchWhileJumpingQueuesOneMoreJumpOnly()
	{
		Play.Game(Play.Fresh(), "AdStartScene");
		NinjaScript ninja = Ad().Ninja;
		Program.Command("tap PlayButton");
		Engine.Wait(3.5f);
		Program.Command("touch");
		// Read right after the first touch, this is taken as the wall the ninja starts from.
		float wall = ninja.transform.position.x;
		Program.Command("touch");
		Assert.True(ninja.isJumping);
		Program.Command("touch");
		Program.Command("touch");
		// The touch during the jump queues one jump and the next two are dropped, so after a
		// second the ninja is expected to be back on the starting wall and no longer jumping.
		Engine.Wait(1f);
		Assert.False(ninja.isJumping);
		Assert.Equal(wall, ninja.transform.position.x);
		Program.Command("touch");
		Engine.Wait(1f);
		// The walls mirror each other about x = 0: a ninja starting at x = -3 lands at x = 3.
		Assert.Equal(-wall, ninja.transform.position.x);
	}
}

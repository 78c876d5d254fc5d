/*
 * Exercises the challenge screen, the race and the rules behind them: challenge conditions, the
 * power a pickup gives by rank, and the stats rows written at game over. Some tests run whole
 * scripts through the example. Most start the game in this process with ReturningRacer or
 * FirstRace, then step frames and seconds while reading the game manager, the HUD and the player
 * controller directly. The rule tests build challenges and stats rows by hand, on storage and a
 * database made fresh by Storage.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The challenge screen and the race, run as a user runs them, and the rules they rest on: the
/// challenges' conditions, the power a pickup gives by rank, and the race's stats rows.
/// </summary>
public class RaceTests
{
	static string Screen()
	{
		// Captures the same screen dump that a show command prints.
		StringWriter screen = new StringWriter();
		Program.Show(screen);
		return screen.ToString();
	}

	static PlayerController Player()
	{
		// The human racer of the race in progress.
		return GameManager.Instance.m_IngameHumanPlayer;
	}

	// The save of a returning player with a character.
	static string RacerData()
	{
		// Marks the tutorial race as done, so the main menu offers the normal play path.
		return MapTests.Player("is_tutorial_race_played", 1);
	}

	// A returning player with a character, on the map.
	internal static void ReturningRacer()
	{
		Play.Game(RacerData(), "MainMenu");
		Program.Command("tap m_PlayButton");
		// One second lets the map scene load.
		Play.Seconds(1f);
	}

	// The level's challenge screen, opened as the map opens it.
	internal static void ChallengeScreen(int levelNumber)
	{
		// Sets both the level number and its info, as the map does, before the challenge scene
		// reads them.
		GameManager.Instance.m_CurrentGamePlayLevelNumber = levelNumber;
		GameManager.Instance.m_CurrentLevel = ZoneManager.GetLevelInfoByLevelNumber(levelNumber);
		SceneManager.PushScene("ChallengeScene", true);
		// Three seconds covers the loading scene and the challenge scene's setup.
		Play.Seconds(3f);
	}

	// The first race ever, from the tutorial, up to its Go.
	internal static void FirstRace()
	{
		Play.Game(Play.Fresh(), "MainMenu");
		Program.Command("tap m_TestRunButton");
		// The pause button appears only when the countdown ends. Up to 5 seconds are allowed.
		Assert.True(Play.Until(() => HUDManager.Instance != null && HUDManager.Instance.m_PauseButton.activeSelf, 5));
	}

	[Fact]
	public void ChallengeScreenShowsTheLevelAndPlaySpendsEnergyFillsTheLobbyAndLoadsTheMap()
	{
		ReturningRacer();
		LevelInfo level = ZoneManager.GetLevelInfoByLevelNumber(1);
		// Marks the level's second challenge as done, so its tick differs from the first one's.
		LocalStorage.Instance.SetInt(level.Challenges[1].Id, 1);
		ChallengeScreen(1);
		string screen = Screen();
		Assert.Contains("m_MapName: Woodland 1", screen);
		Assert.Matches("m_FirstPlaceTrophy: 5\n.*m_SecondPlaceTrophy: 3\n.*m_ThirdPlaceTrophy: 1\n", screen);
		Assert.Contains("m_ChallengesList0/m_TickMark: popup_quest", screen);
		Assert.Contains("m_ChallengesList1/m_TickMark: popup_correct", screen);
		Assert.Contains("m_ChallengesList2/m_ChallengeText: Earn 100 coins on this level", screen);
		Assert.Contains("m_ChallengesList2/m_AwardIcon: diamond", screen);
		Assert.Contains("m_ChallengesList2/m_ChallengeResponse: You have earned 0 of 100 coins", screen);
		Assert.DoesNotContain("m_UpgradeCharacterButton", screen);
		Program.Command("tap m_BackButton");
		Play.Seconds(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		// Level 9 requires a stronger character than Santa, so the upgrade button shows and leads
		// to the store.
		ChallengeScreen(9);
		Program.Command("tap m_UpgradeCharacterButton");
		Play.Seconds(1f);
		Assert.Equal("StoreMyCharactersScene", Application.loadedLevelName);
		ChallengeScreen(1);
		int energy = PlayerProfile.CurrentEnergyPoints;
		Program.Command("tap m_PlayButton");
		Play.Seconds(1f);
		Assert.Equal("Woodland1", Application.loadedLevelName);
		// Starting a race spends one energy point.
		Assert.Equal(energy - 1, PlayerProfile.CurrentEnergyPoints);
		// The lobby is filled with 3 AI racers beside the player, making 4 in the race and 4 stats
		// rows keyed by racer name.
		Assert.Equal(3, Util.FilterList(GameManager.Instance.m_LobbyPlayers, p => p.isAIPlayer).Count);
		Assert.Equal(4, GameManager.Instance.m_InGamePlayers.Count);
		Assert.Equal("Sam", Player().m_sPlayerName);
		Assert.Equal(4, GameManager.Instance.m_GameStats.Count);
		Assert.False(GameManager.Instance.m_GameStats["Sam"].is_ai);
		Assert.Equal(1, GameManager.Instance.m_GameStats["Sam"].level_number);
	}

	[Fact]
	public void FirstRaceCountsDownRunsJumpsOvertakesAndBoardsTheShipToTheResults()
	{
		// The waits line up with the countdown and the race: at 2.2 s the count reads 2, then 1
		// and Go. A touch jumps, and the last waits reach the results.
		string output = Run.Example(Play.Fresh(), "tap m_TestRunButton;wait 2.2;show;wait 0.8;show;wait 1.2;show;wait 1.4;show;touch;wait 2;show;wait 8;show");
		string[] screens = output.Split(new string[] { "scene: " }, System.StringSplitOptions.None);
		// Splitting on "scene: " gives the text before the first screen plus six screens.
		Assert.Equal(7, screens.Length);
		Assert.Contains("Polaris4", screens[1]);
		Assert.Contains("m_CounterSprite: 2", screens[1]);
		Assert.DoesNotContain("m_PauseButton", screens[1]);
		Assert.Contains("m_CounterSprite: 1", screens[2]);
		Assert.Contains("m_CounterSprite: Go", screens[3]);
		Assert.Contains("m_PauseButton/Label: Pause", screens[3]);
		Assert.Contains("m_ConsoleWindow: Give Our Dreams Their Wings To Fly by Tim McMorris", screens[3]);
		// 0.9 seconds have run since Go when this screen is printed.
		Assert.Matches("m_TimerUi: 0\\.9", screens[3]);
		// The player starts in last place of four and reaches first by the fifth screen.
		Assert.Contains("m_PlayerRank: 4th", screens[4]);
		Assert.Contains("Minimap/Player: Santa", screens[4]);
		Assert.Contains("m_PlayerRank: 1st", screens[5]);
		Assert.Matches("m_[A-Za-z]+Power: [A-Za-z]+", screens[5]);
		Assert.StartsWith("WinningScreen", screens[6]);
	}

	[Fact]
	public void AZoneOneRaceIsSavedAndPaidWithTheSeedWhoseLobbyOnceHadTwoRacersOfOneName()
	{
		string data = RacerData();
		// The last argument, 1, is the random seed, which picks this lobby. The waits take the
		// race to the results.
		Run.Example(data, "tap m_PlayButton;wait 1;tap Level1;wait 4;tap m_PlayButton;wait 4;tap m_BreatButton;wait 6;touch;wait 20", null, null, 1);
		// 4321 + 100 coins paid for the race.
		Assert.Equal(4421, Run.Saved(data).GetInt("coins"));
		List<Dictionary<string, object>> rows = Database.Query("SELECT DISTINCT player_name FROM stats");
		// Four distinct names show that the two racers who once shared a name are now stored as
		// separate racers.
		Assert.Equal(4, rows.Count);
	}

	[Fact]
	public void PauseStopsTheRaceWithoutAJumpAndShowsTheChallengesResumeGoesOnReplaySpendsEnergyAndHomeLeaves()
	{
		FirstRace();
		HUDManager hud = HUDManager.Instance;
		Program.Command("tap m_PauseButton");
		// Pausing must catch the player on the ground, not mid-jump.
		Assert.True(Player().GetComponent<PlatformControllerBase>().IsGrounded);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(GameState.Pause, GameManager.Instance.m_GameState);
		Assert.Contains("m_PauseMenu/m_ChallengesList0/m_ChallengeText: Finish first", Screen());
		float x = Player().transform.position.x;
		string time = hud.m_TimerUi.text;
		Play.Seconds(1f);
		// While paused, neither the player nor the race timer moves for a whole second.
		Assert.Equal(x, Player().transform.position.x);
		Assert.Equal(time, hud.m_TimerUi.text);
		Program.Command("tap m_ResumeButton");
		Play.Seconds(0.5f);
		Assert.False(hud.m_PauseMenu.activeSelf);
		// Half a second after resume the player covers 140 to 160 units, so time runs again.
		Assert.InRange(Player().transform.position.x - x, 140f, 160f);
		Program.Command("tap m_JumpButton");
		Assert.False(Player().GetComponent<PlatformControllerBase>().IsGrounded);
		Program.Command("tap m_PauseButton");
		Program.Command("tap m_ReplayButton");
		// Replay starts animating the fifth energy point.
		Assert.True(hud.m_energyBar.m_EnergyPointsList[4].GetComponent<TweenPosition>().enabled);
		Play.Seconds(1f);
		Assert.NotSame(hud, HUDManager.Instance);
		// The new race has a new HUD, has spent one point and runs at normal time.
		Assert.Equal(4, PlayerProfile.CurrentEnergyPoints);
		Assert.Equal(1f, Time.timeScale);
		// With no energy left, replay must be refused. The tutorial flag keeps the next race from
		// being treated as the tutorial.
		PlayerProfile.CurrentEnergyPoints = 0;
		LocalStorage.Instance.SetBool("is_tutorial_race_played", true);
		Assert.True(Play.Until(() => HUDManager.Instance.m_PauseButton.activeSelf, 5));
		Program.Command("tap m_PauseButton");
		Assert.False(HUDManager.Instance.m_ReplayButton.GetComponent<BoxCollider>().enabled);
		Program.Command("tap m_HomeButton");
		Play.Seconds(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		Assert.Equal(GameState.Menu, GameManager.Instance.m_GameState);
		// Going home returns to the map in menu state and clears the lobby.
		Assert.Empty(GameManager.Instance.m_LobbyPlayers);
	}

	// The racers the minimap ranks are placed in the order of how far each has come.
	static void AssertRankedByDistance(List<PlayerController> racers)
	{
		// Sorts the given list in place, furthest first, so position i must have rank i + 1.
		racers.Sort((a, b) => b.transform.position.x.CompareTo(a.transform.position.x));
		for (int i = 0; i < racers.Count; i++)
			Assert.Equal(i + 1, racers[i].m_iPlayerCurrentRank);
	}

	[Fact]
	public void TheMinimapRanksTheRacersLeftAfterOneLeavesAndOneJoiningLate()
	{
		FirstRace();
		// Waits for the minimap's first update, so it has registered the racers before one is
		// removed.
		Assert.True(Play.Until(() => Minimap.instance.m_bFirstUpdate, 3));
		List<PlayerController> racers = new List<PlayerController>(GameManager.Instance.m_InGamePlayers);
		Minimap.instance.UnregisterPLayer(racers[1].m_sPlayerName);
		racers.RemoveAt(1);
		// One frame lets the minimap re-rank the remaining racers.
		Engine.Frame();
		AssertRankedByDistance(racers);
		// A racer added mid-race, 500 units ahead of the leader, must be picked up and ranked
		// first.
		PlayerController late = Play.Object("Late", new Vector3(racers[0].transform.position.x + 500, 0, 0)).AddComponent<PlayerController>();
		late.m_sPlayerName = "Late";
		racers.Add(late);
		// Two frames: one to register the new racer and one to rank it.
		Engine.Frame();
		Engine.Frame();
		AssertRankedByDistance(racers);
	}

	[Fact]
	public void LevelObjectsReactToTheRacersOnTheWayToTheShip()
	{
		FirstRace();
		PlayerController player = Player();
		PlatformControllerBase controller = player.GetComponent<PlatformControllerBase>();
		HUDManager hud = HUDManager.Instance;
		// The first star in the level, before x = 500, which the player passes early.
		StarAnimation star = Util.FirstOrDefault((StarAnimation[])Object.FindObjectsOfType(typeof(StarAnimation)), s => s.transform.position.x < 500f);
		bool starFlew = false, boosted = false, padded = false, thrown = false, aiJumped = false, fired = false;
		PowerUpType held = PowerUpType.None;
		string icon = null;
		// Steps frames until the player object is destroyed at the ship. Each check records
		// whether its event ever happened.
		while (player != null)
		{
			float x = player.transform.position.x, y = player.transform.position.y;
			// A touch inside this 10-unit window makes the jump the level expects here.
			if (x > 450f && x < 460f)
				Program.Command("touch");
			starFlew |= star != null && star.m_bTriggerAnimation;
			// Speed above 590 counts as a boost pad.
			boosted |= controller.GetSpeed() > 590f;
			// Records the first power held after x = 1250, and the HUD icon shown for it.
			if (x > 1250f && held == PowerUpType.None)
			{
				held = player.m_CurrentPower.m_PowerType;
				foreach (GameObject power in new GameObject[] { hud.m_SpeedPower, hud.m_EggPower, hud.m_PortalPower, hud.m_ShieldPower, hud.m_IcePower, hud.m_TrapPower })
					icon = power.activeSelf ? power.GetComponent<UISprite>().spriteName : icon;
			}
			// Height inside these x ranges marks a pad bounce and a throw.
			padded |= x > 1300f && x < 1500f && y > 100f;
			thrown |= x > 2300f && x < 2500f && y > 140f;
			foreach (PlayerController racer in GameManager.Instance.m_InGamePlayers)
				aiJumped |= racer != null && racer.tag == "AIPlayer" && racer.transform.position.x > 1900f && racer.transform.position.y == 40f;
			fired |= GameObject.Find("Missile(Clone)") != null;
			Engine.Frame();
		}
		// The star animated and was then destroyed.
		Assert.True(starFlew && star == null);
		Assert.True(boosted && padded && thrown && aiJumped && fired);
		Assert.NotEqual(PowerUpType.None, held);
		Assert.EndsWith("_Button", icon);
	}

	[Fact]
	public void AZonesNewPowersAreIntroducedOnceBeforeItsFirstCountDown()
	{
		ReturningRacer();
		ChallengeScreen(1);
		Program.Command("tap m_PlayButton");
		// The countdown is held back while the introduction popup is open.
		Play.Seconds(4f);
		string screen = Screen();
		Assert.Contains("PowerIntroPopup(Clone)/m_IntroMessage: You have unlocked 2 new powers!", screen);
		Assert.Contains("m_Powers1/m_PowerName: Shield", screen);
		Assert.DoesNotContain("m_CounterSprite", screen);
		// Dismissing the introduction lets the countdown reach Go.
		Program.Command("tap m_BreatButton");
		Assert.True(Play.Until(() => HUDManager.Instance.m_PauseButton.activeSelf, 3));
		Program.Command("tap m_PauseButton");
		Program.Command("tap m_HomeButton");
		Play.Seconds(1f);
		ChallengeScreen(2);
		Program.Command("tap m_PlayButton");
		Play.Seconds(1f);
		// Level 2 is in the same zone, so the introduction is not shown again.
		Assert.DoesNotContain("new powers", Screen());
	}

	// A challenge of level 1 with one condition on one column.
	static ChallengeInfo Challenge(string type, string column, string op, float value)
	{
		// A level-1 challenge worth 2 gems, with one condition on one stats column whose failure
		// message formats the row's value.
		ChallengeInfo challenge = new ChallengeInfo();
		challenge.Level = ZoneManager.GetLevelInfoByLevelNumber(1);
		challenge.Name = "Test";
		challenge.TypeOfChallenge = type;
		challenge.AwardType = "Gem";
		challenge.AwardValue = 2;
		Condition condition = new Condition();
		condition.Challenge = challenge;
		condition.Property = new string[] { column };
		condition.Operator = op;
		condition.Value = value;
		condition.FailureResponse = "got {0}";
		challenge.Conditions = new List<Condition> { condition };
		return challenge;
	}

	static GameStats Row(string name, bool ai, int position, int coins)
	{
		GameStats row = new GameStats();
		row.player_name = name;
		row.is_ai = ai;
		row.level_number = 1;
		row.ending_pos = position;
		row.coins_earned_in_race = coins;
		return row;
	}

	internal static void Storage()
	{
		// A fresh data folder whose storage is read before the database schema is brought up to
		// date.
		Run.Saved(Play.Fresh());
		Database.MigrateSchemaToLatest();
	}

	[Theory]
	[InlineData("eq", true)]
	[InlineData("NE", false)]
	[InlineData("gt", false)]
	[InlineData("gte", true)]
	[InlineData("lt", false)]
	[InlineData("lte", true)]
	[InlineData("about", false)]
	public void ASingleRaceConditionComparesTheRowsColumnWithItsValue(string op, bool met)
	{
		Storage();
		string message;
		// The row's ending_pos of 2 is compared with 2, so each operator gives the result in its
		// row and an unknown one is not met. A failed condition returns its message filled with
		// the row's value.
		Assert.Equal(met, Challenge("SingleRace", "ending_pos", op, 2f).Conditions[0].CheckIfMatches(Row("Sam", false, 2, 0), out message));
		Assert.Equal(met ? string.Empty : "got 2", message);
		// A finishing place of 0 does not meet "lte 2".
		Assert.False(Challenge("SingleRace", "ending_pos", "lte", 2f).CheckStatus(Row("Sam", false, 0, 0)));
	}

	[Fact]
	public void AMultiRaceChallengeAddsThePlayersEarlierRacesOnTheLevelAndPaysOnce()
	{
		Storage();
		GameStats other = Row("Sam", false, 1, 1000);
		other.level_number = 2;
		// Level-1 rows for the player: 120 and 100 coins. The AI row and the level-2 row must not
		// count.
		GameStats.HandleGameOver(new List<GameStats> { Row("Sam", false, 2, 120), Row("Robot", true, 1, 500), Row("Sam", false, 3, 100), other });
		ChallengeInfo challenge = Challenge("MultiRace", "coins_earned_in_race", "gte", 300f);
		string message;
		Assert.False(challenge.CheckStatus(Row("Sam", false, 1, 50), out message));
		// 120 + 100 stored + 50 in this row = 270, short of 300.
		Assert.Equal("got 270", message);
		GameStats row = Row("Sam", false, 1, 80);
		// 220 + 80 = 300 meets "gte 300". The row gains the 2 gems and the challenge's name.
		Assert.True(challenge.UpdateStatus(row));
		Assert.Equal(2, row.gems_earned);
		Assert.Equal("Test", row.challenges_completed);
		Assert.True(challenge.IsCompleted);
		Assert.True(challenge.IsRecentlyCompleted);
		// The recently-completed flag reads true once and then clears.
		Assert.False(challenge.IsRecentlyCompleted);
		ChallengeInfo met = Challenge("MultiRace", "coins_earned_in_race", "gte", 200f);
		met.Name = "Total";
		met.Description = "Earn 200 coins";
		// A challenge's message is its description.
		Assert.Equal("Earn 200 coins", met.Message);
		Assert.True(met.IsCompleted);
	}

	[Fact]
	public void GameOverStoresEveryRacersRowAndCountsOnlyThePlayersSinglePlayerRaces()
	{
		Storage();
		GameStats online = Row("Sam", false, 1, 0);
		online.is_multiplayer = true;
		// Two game overs store all 5 rows. Only the player's first row earned coins, so the total
		// is 150.
		GameStats.HandleGameOver(new List<GameStats> { Row("Sam", false, 1, 150), Row("Robot", true, 2, 0), Row("Pirate", true, 3, 0) });
		GameStats.HandleGameOver(new List<GameStats> { Row("Sam", false, 3, 0), online });
		Assert.Equal(5L, Database.ExecuteScalar("SELECT COUNT(*) FROM stats"));
		Assert.Equal(150.0, Database.ExecuteScalar("SELECT TOTAL(coins_earned_in_race) FROM stats WHERE player_name='Sam'"));
		// Only the player's single-player rows count: 2 races, 1 won, and the multiplayer win is
		// left out.
		Assert.Equal(2, LocalStorage.Instance.GetInt("total_races"));
		Assert.Equal(1, LocalStorage.Instance.GetInt("total_races_won"));
	}

	[Fact]
	public void APickupGivesAPowerFromTheTableOfTheRacersRankAndTheLastPlacesTable()
	{
		FirstRace();
		List<PowerStruct> tables = new List<PowerStruct>();
		// Builds one table per rank and one for last place. Each pairs SuperRun with the power
		// under test at weight 10, so seed 7 picks the power under test.
		foreach (PowerUpType type in new PowerUpType[] { PowerUpType.Egg, PowerUpType.Shield, PowerUpType.Trap, PowerUpType.TimeFreeze })
		{
			PowerStruct table = new PowerStruct();
			table.m_PowerList.Add(new Power(PowerUpType.SuperRun));
			Power power = new Power(type);
			power.m_fWaitage = 10f;
			table.m_PowerList.Add(power);
			tables.Add(table);
		}
		GameManager.Instance.m_PowerCollectionControlList = tables;
		PowerUps pickup = null;
		// Built the way the host builds scene objects, then one frame runs its setup.
		Engine.Build(delegate { pickup = new GameObject("PowerUp", typeof(BoxCollider), typeof(tk2dSprite), typeof(tk2dSpriteAnimator)).AddComponent<PowerUps>(); });
		Engine.Frame();
		PlayerController player = Player();
		PowerUpType[] byRank = { PowerUpType.Egg, PowerUpType.Shield, PowerUpType.Trap };
		for (int rank = 1; rank <= byRank.Length; rank++)
		{
			// Rank r uses table r − 1.
			player.m_iPlayerCurrentRank = rank;
			pickup.ChangeState(player.gameObject);
			Assert.Equal(byRank[rank - 1], player.m_CurrentPower.m_PowerType);
		}
		// With one racer fewer, rank 3 is last, so the fourth table, for last place, gives
		// TimeFreeze.
		GameManager.Instance.m_LobbyPlayers.RemoveAt(3);
		pickup.ChangeState(player.gameObject);
		Assert.Equal(PowerUpType.TimeFreeze, player.m_CurrentPower.m_PowerType);
		// TimeFreeze is shown on the ice power slot with the "Time" sprite.
		Assert.Equal("Time", HUDManager.Instance.m_IcePower.GetComponent<UISprite>().spriteName);
	}
}

/*
 * Exercises start-up, the main menu, settings, sign-in and migration, plus the storage, stats and
 * scene-stack code those screens use. Most tests run the example game through a command script and
 * read the printed screens, the save in the data folder and the logged alerts. Play.Fresh gives an
 * empty data folder for a first run. Run.ReturningPlayer gives a save with 4321 coins. Run.Server
 * builds server files holding an online profile and a version configuration.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start of the game and the main menu, run through the example as a user runs them.
/// </summary>
public class MenuTests
{
	[Fact]
	public void FirstRunSetsUpTheProfileAndTablesAndASecondRunKeepsThem()
	{
		// Starts from an empty data folder, so the game must create its profile and database.
		string data = Play.Fresh();
		string output = Run.Example(data, "show");
		Assert.Contains("scene: MainMenu", output);
		Assert.Contains("label UI Root/MainMenu/m_VersionNumber: Version 1.2", output);
		Assert.Equal(1000, Run.Saved(data).GetInt("coins"));
		string installed = LocalStorage.Instance.GetString("install_date");
		// Counts the two tables the first run must have created.
		Assert.Equal(2L, Database.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE name IN ('stats','events')"));
		LocalStorage.Instance.SetInt("coins", 1500);
		// SaveWithHash keeps the edited save valid on the next run. The second run must keep the
		// 1500 coins and the install date.
		LocalStorage.Instance.SaveWithHash();
		Run.Example(data, "show");
		Assert.Equal(1500, Run.Saved(data).GetInt("coins"));
		Assert.Equal(installed, LocalStorage.Instance.GetString("install_date"));
	}

	[Fact]
	public void MenuButtonsOpenTheirScenesAndFriendsSignsInFirst()
	{
		string data = Run.ReturningPlayer();
		Assert.Contains("scene: ZoneSelectionScene", Run.Example(data, "tap m_PlayButton;wait 1;show"));
		Assert.Contains("scene: StoreFrontScene", Run.Example(data, "tap m_StoreButton;wait 1;show"));
		string friends = Run.Example(data, "tap m_FriendsButton;wait 1;show");
		Assert.Matches("(?s)FBLogin-Connect.*scene: FriendsCornerScene", friends);
	}

	[Fact]
	public void SettingsSaveTheNameFlipTheTogglesAndResetOnlyAfterOk()
	{
		string data = Run.ReturningPlayer();
		// Three backspaces remove the default name before "ali" is typed, and the name is saved
		// lowercase. The sign-in button is toggled on and off. The reset is cancelled, so progress
		// stays.
		string output = Run.Example(data, "tap m_SettingsButton;tap m_PlayerName;key Backspace;key Backspace;key Backspace;key A;key L;key I;tap m_DoneButton;"
			+ "tap m_SettingsButton;tap m_SoundButton;tap m_SoundFxButton;show;tap m_FacebookButton;frames 2;show;tap m_FacebookButton;show;"
			+ "tap m_EmailButton;tap m_ResetProgress;tap m_CancelButton");
		Assert.Contains("m_SettingsGroup/m_SoundButton/Label: Off", output);
		Assert.Contains("m_SettingsGroup/m_SoundFxButton/Label: Off", output);
		Assert.Matches("(?s)m_ButtonImage: fb_logout.*m_ButtonImage: fb_login", output);
		// The support mail carries the game's version.
		Assert.Contains("[Mail] support request: version 1.2, user NA", output);
		LocalStorage saved = Run.Saved(data);
		Assert.Equal("ali", saved.GetString("player_name"));
		Assert.False(saved.GetBool("is_background_music_on"));
		Assert.False(saved.GetBool("is_sound_fx_on"));
		// Cancelling the reset left the returning player's 4321 coins.
		Assert.Equal(4321, saved.GetInt("coins"));
		// OK on the reset puts coins back to the new-player 1000, clears the name and turns music
		// on again.
		Run.Example(data, "tap m_SettingsButton;tap m_ResetProgress;tap m_OkButton");
		saved = Run.Saved(data);
		Assert.Equal(1000, saved.GetInt("coins"));
		Assert.Equal(string.Empty, saved.GetString("player_name"));
		Assert.True(saved.GetBool("is_background_music_on"));
	}

	[Fact]
	public void AchievementsSignInThenShow()
	{
		string output = Run.Example(Run.ReturningPlayer(), "tap m_AchievementsButton;tap m_AchievementsButton");
		// The first tap signs in, and the second shows the achievements.
		Assert.Matches(@"(?s)authenticationSucceededEvent: local-player.*\[Achievements\]", output);
	}

	[Fact]
	public void ANewerForcedVersionOnTheServerAsksForTheUpdate()
	{
		// Sets an empty profile and a forced newer version. 1.3 is newer than the game's 1.2, so
		// the update alert appears and answering it opens the store link.
		string server = Run.Server("{}", "{\"latest_version\": 1.3, \"force_update\": true}");
		string output = Run.Example(Run.ReturningPlayer(), "answer Update", server);
		Assert.Matches(@"(?s)\[Alert\] Update Required: .*\[Application.OpenURL\] http://bit.ly/tinyrunandroid", output);
		// A forced version equal to the game's does not ask for an update.
		Assert.DoesNotContain("[Alert] Update Required", Run.Example(Run.ReturningPlayer(), "show", Run.Server("{}", "{\"latest_version\": 1.2, \"force_update\": true}")));
	}

	[Fact]
	public void BackKeyAsksToQuitAndYesEndsTheGame()
	{
		// No dismisses the quit alert and the menu prints again. Yes must end the game before the
		// next show.
		string output = Run.Example(Run.ReturningPlayer(), "key Escape;answer No;show;key Escape;answer Yes;show");
		Assert.Matches(@"(?s)\[Alert\] Quit: Do you want to quit the game\? \[Yes\] \[No\].*scene: MainMenu.*\[Alert\] Quit", output);
		int secondAlert = output.LastIndexOf("[Alert] Quit");
		// Nothing is printed after the second alert, which shows the game has stopped.
		Assert.DoesNotContain("scene:", output.Substring(secondAlert));
	}

	[Fact]
	public void TutorialRunsTheTestRaceThenNameAndThanksAcrossARestart()
	{
		string data = Play.Fresh();
		// The tutorial's test race loads its level and gives the player Santa.
		Assert.Contains("scene: Polaris4", Run.Example(data, "tap m_TestRunButton;wait 1;show"));
		Assert.Equal("Santa", Run.Saved(data).GetString("current_character"));
		// The second run resumes the tutorial after the race. "BOB" is typed and stored lowercase,
		// and the thanks button opens the character store.
		string output = Run.Example(data, "show;tap m_SkipFacebookButton;wait 1;tap m_PlayerNameInput;key B;key O;key B;tap m_PlayerNameEnterButton;frames 2;show;tap m_ThanksButton;wait 1;show");
		Assert.Contains("m_Tutorials1/m_SkipFacebookButton/Label: Later", output);
		Assert.Contains("m_Tutorials3/m_Tutorial2Message: Hey bob!", output);
		Assert.Contains("scene: StoreMyCharactersScene", output);
		Assert.Equal("bob", Run.Saved(data).GetString("player_name"));
		// Step 3 is recorded as the current tutorial, so the tutorial can resume from there.
		Assert.Equal(3, LocalStorage.Instance.GetInt(FirstTimeTutorialScript.CURRENT_TUTORIAL_KEY));
	}

	/// <summary>
	/// The online profile differs from the local one in every shown field, so whichever side wins
	/// can be told apart.
	/// </summary>
	const string OnlineProfile = "{\"current_zone\": 3, \"current_trophies\": 40, \"coins\": 5000, \"current_gems\": 70, \"player_name\": \"Kim\"}";

	[Fact]
	public void MigrationKeepsLocalProgressOrTakesTheOnlineOne()
	{
		string server = Run.Server(OnlineProfile);
		string keep = Run.ReturningPlayer();
		// The migration popup compares online and local progress. OK keeps the local side, then
		// acknowledges the sync message.
		string output = Run.Example(keep, "tap m_SettingsButton;tap m_FacebookButton;frames 2;show;tap m_OkButton;tap m_OkButton;show", server);
		Assert.Contains("AccountMigrationPopup(Clone)/m_OnlineCoins: 5000", output);
		Assert.Contains("AccountMigrationPopup(Clone)/m_LocalCoins: 4321", output);
		Assert.Contains("m_Popup/m_Message: Progress synced successfully!", output);
		Assert.Equal(4321, Run.Saved(keep).GetInt("coins"));
		// Keeping the local side still links the account.
		Assert.Equal(FacebookSDK.LOCAL_PLAYER_ID, LocalStorage.Instance.GetString("facebook_user_id"));
		string take = Run.ReturningPlayer();
		// Cancel on the popup followed by OK takes the online profile in place of the local one.
		Run.Example(take, "tap m_SettingsButton;tap m_FacebookButton;frames 2;tap m_CancelButton;tap m_OkButton;wait 1", server);
		LocalStorage saved = Run.Saved(take);
		Assert.Equal(5000, saved.GetInt("coins"));
		Assert.Equal(70, saved.GetInt("current_gems"));
		Assert.Equal(3, saved.GetInt("current_zone"));
		Assert.Equal("Kim", saved.GetString("player_name"));
	}

	[Fact]
	public void AFriendsLoginMeetingAnOnlineProfileLeavesALaterSettingsLoginOnTheMenu()
	{
		// The friends login meets the online profile and is acknowledged with two OKs. A later
		// login from settings must end back on the main menu.
		string output = Run.Example(Run.ReturningPlayer(), "tap m_FriendsButton;frames 2;tap m_OkButton;tap m_OkButton;"
			+ "tap m_SettingsButton;tap m_FacebookButton;tap m_FacebookButton;frames 2;wait 1;show", Run.Server(OnlineProfile));
		// The login event carries its settings source.
		Assert.Contains("FBLogin-Connect PP=VIA:Settings", output);
		Assert.StartsWith("scene: MainMenu", Run.LastScreen(output));
	}

	[Fact]
	public void BootCountsOnlyThePlayersSinglePlayerRacesFromTheStats()
	{
		string data = Play.Fresh();
		// The stats table has to exist before rows are written.
		Database.MigrateSchemaToLatest();
		// Four rows: the player in single-player races at places 1 and 3, one AI racer, and one
		// multiplayer race.
		GameStats.HandleGameOver(new List<GameStats> { Row(false, false, 1), Row(false, false, 3), Row(true, false, 1), Row(false, true, 1) });
		Run.Example(data, "show");
		LocalStorage saved = Run.Saved(data);
		// Boot counts only the player's single-player rows: 2 races, 1 of them won.
		Assert.Equal(2, saved.GetInt("total_races"));
		Assert.Equal(1, saved.GetInt("total_races_won"));
	}

	static GameStats Row(bool ai, bool multiplayer, int place)
	{
		GameStats row = new GameStats();
		row.is_ai = ai;
		row.is_multiplayer = multiplayer;
		row.ending_pos = place;
		row.level_number = 1;
		return row;
	}

	[Fact]
	public void SaveReadsBackAsWrittenAndAChangedSaveIsRejected()
	{
		string data = Play.Fresh();
		LocalStorage storage = Run.Saved(data);
		storage.SetInt("coins", 250);
		// A backslash, a tab and a newline check that values round-trip through the tab-separated
		// save file.
		storage.SetString("player_name", "C:\\new\tname\nline");
		storage.SaveWithHash();
		storage.ValidateStorage();
		Assert.Equal(250, storage.GetInt("coins"));
		Assert.Equal("C:\\new\tname\nline", storage.GetString("player_name"));
		string file = Path.Combine(data, "LocalStorage.txt");
		// Changes a value in the file without updating its hash.
		File.WriteAllText(file, File.ReadAllText(file).Replace("coins\t250", "coins\t99999"));
		storage.ValidateStorage();
		// Validation drops the changed key instead of keeping the tampered value.
		Assert.False(storage.HasKey("coins"));
	}

	[Fact]
	public void SceneStackPushesPopsAndPopsToThroughTheLoadingScene()
	{
		Play.Fresh();
		// Loads the first level and registers it as the base of the scene stack.
		Engine.LoadFirstLevel("MainMenu");
		SceneManager.ChangeScene(SceneManager.CurrentScene, false);
		// Each push names the scene; the bool is varied across calls.
		SceneManager.PushScene("ZoneSelectionScene", true);
		SceneManager.PushScene("ChallengeScene", false);
		Assert.Equal("ChallengeScene", SceneManager.CurrentScene);
		SceneManager.PopScene(false);
		Assert.Equal("ZoneSelectionScene", SceneManager.CurrentScene);
		SceneManager.PushScene("StoreMyCharactersScene", false);
		SceneManager.PushScene("StoreInAppItemsScene", true);
		// Pops back to the menu through the two stacked store scenes.
		SceneManager.PopSceneTo("MainMenu", false);
		Assert.Equal("MainMenu", SceneManager.CurrentScene);
		Engine.Frame();
		// After a frame the loading scene is what actually loads, while the stack already reports
		// the menu.
		Assert.Equal("Loading", Application.loadedLevelName);
		SceneManager.RemoveTopSceneFromStack();
		Assert.Equal("Loading", SceneManager.CurrentScene);
		// Popping to a scene not on the stack still makes it the current scene.
		SceneManager.PopSceneTo("WinningScreen", true);
		Assert.Equal("WinningScreen", SceneManager.CurrentScene);
		// Leaves the stack empty, as Play.Fresh expects.
		SceneManager.RemoveTopSceneFromStack();
	}
}

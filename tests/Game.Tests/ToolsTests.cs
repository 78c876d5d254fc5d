/*
 * Tests that drive the game through the Play, Program, Engine and Run helpers and then assert on
 * scene objects, labels and the loaded level. Edit-mode tests go through Start, which loads
 * LevelSections with Engine.EditMode set and copies every later Unity log message into m_Log, so
 * tool output can be checked by its exact text. Commands are given as text ("set", "tap"), and
 * time is advanced with Engine.Frame or Play.Seconds before results are read.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The level designer's tools, run on the example's LevelSections scene as `--edit` runs it (not playing,
/// each inspector box ticked with the host's set command), the same scene played; the level map and the game
/// modes screens as the example builds them, pushed as a screen would push them; the ghost recorder in the first
/// race; the onboarding pager's way home.
/// </summary>
public class ToolsTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this list starts empty in each one and holds
	/// only messages logged after Start registered the callback.
	/// </summary>
	private readonly List<string> m_Log = new List<string>();

	/// <summary>
	/// EditMode is set before the scene loads so the scene is built in that mode; the log callback
	/// is hooked only afterwards, so anything logged during the load itself is not captured.
	/// </summary>
	private void Start(bool edit)
	{
		Play.Fresh();
		Engine.EditMode = edit;
		Program.Start("LevelSections");
		if (edit)
			Application.RegisterLogCallback(delegate(string message, string stack, LogType type) { m_Log.Add(message); });
	}

	/// <summary>
	/// Looks a tile up by path, e.g. Tile("Ledge", 3) finds "Ledge/Tile3".
	/// </summary>
	private static GameObject Tile(string platform, int index)
	{
		return Program.Find(platform + "/Tile" + index);
	}

	private static float Z(string platform, int index)
	{
		return Tile(platform, index).transform.position.z;
	}

	[Fact]
	public void PlatformsAreNamedByDistanceGroundTilesStackedAndSectionsChained()
	{
		Start(true);
		LevelSectionEdit tool = Object.FindObjectOfType<LevelSectionEdit>();
		GameObject[] platforms = { Program.Find("Step"), Program.Find("Ledge"), Program.Find("Bridge") };
		// The flag reads back false straight after being set, which shows the tool runs once and
		// clears its own tick box.
		Program.Command("set LevelSectionEdit m_bPopulateChildMeshesAndPlatformEndpoint true");
		Assert.False(tool.m_bPopulateChildMeshesAndPlatformEndpoint);
		// References were taken by the old names because populating renames the platforms by
		// distance: Step, Ledge and Bridge become Platform0, Platform1 and Platform2.
		Assert.Equal(new[] { "Platform0", "Platform1", "Platform2" }, System.Array.ConvertAll(platforms, delegate(GameObject p) { return p.name; }));
		Program.Command("set LevelSectionEdit m_bArrangeDepthofTiles true");
		// Stacking is checked on tiles 3, 4, 5 and 0 of Platform1, which sit at depths 1, 2, 1 and
		// 0.
		Assert.Equal(new[] { 1f, 2f, 1f, 0f }, new[] { Z("Platform1", 3), Z("Platform1", 4), Z("Platform1", 5), Z("Platform1", 0) });
		LevelSection first = Program.Find("Section0").GetComponent<LevelSection>();
		Assert.Equal(new Vector3(492, 0, 0), first.m_EndOfSection.transform.position);
		// The checkpoint sits halfway along the section: 246 is half of the end x of 492.
		Assert.Equal(new Vector3(246, 0, 0), first.m_CheckPoint.transform.position);
		Assert.Equal(first.m_EndOfSection.transform.position, Program.Find("Section1").transform.position);
	}

	[Fact]
	public void ANewSectionWithNoPlatformsYetLeavesTheOthersFollowingTheirPlatforms()
	{
		Start(true);
		// The empty section goes to the front of the tool's list so it is handled before the
		// others, which must still follow their platforms.
		GameObject empty = new GameObject("Section2", typeof(LevelSection));
		empty.tag = "LevelSection";
		Object.FindObjectOfType<LevelSectionEdit>().m_LevelSectionsInTheSceneList.Insert(0, empty);
		Transform end = Program.Find("Section1").GetComponent<LevelSection>().m_EndOfSection.transform;
		float x = end.position.x;
		Program.Find("Bridge").transform.position += new Vector3(100, 0, 0);
		Engine.Frame();
		// A 100-unit move of Bridge must carry Section1's end by the same amount within a
		// tolerance of 1 after a single frame.
		Assert.Equal(x + 100, end.position.x, 1f);
	}

	[Fact]
	public void TopTilesTooFarForwardAreReportedThenMovedBack()
	{
		Start(true);
		// No populate step runs in this test, so the platforms keep their scene names and the
		// report names "Step".
		Program.Command("set LevelSectionEdit m_bCheckZForTopTiles true");
		Assert.Contains("Platform Step", m_Log);
		Assert.DoesNotContain("No problem with Top tiles Z-position", m_Log);
		Program.Command("set LevelSectionEdit m_bFixZForTopTiles true");
		// The fix pulls Step's first tile back to z = -0.4, after which a second check logs no
		// problem.
		Assert.Equal(-0.4f, Z("Step", 0));
		Program.Command("set LevelSectionEdit m_bCheckZForTopTiles true");
		Assert.Contains("No problem with Top tiles Z-position", m_Log);
	}

	[Fact]
	public void TilesTakeTheNearestCollectionThenAnotherTheme()
	{
		Start(true);
		Program.Command("set LevelSectionEdit m_bPrintSpirteCollectionUsed true");
		Assert.Contains("DowntownTiles", m_Log);
		Program.Command("set LevelSectionEdit m_bChangeSpriteCollection true");
		tk2dSprite mid = Tile("Ledge", 1).GetComponent<tk2dSprite>();
		Assert.Equal("WoodlandTiles", mid.Collection.name);
		Assert.Equal("UrbanMidLarge", mid.CurrentSprite.name);
		m_Log.Clear();
		Program.Command("set LevelSectionEdit m_bPrintSpirteCollectionUsed true");
		// After the change, ten log lines name WoodlandTiles, one for each tile reported.
		Assert.Equal(10, m_Log.FindAll(delegate(string line) { return line == "WoodlandTiles"; }).Count);
		// Theme switches keep the collection and swap only sprite names: Polaris gives Bluefall
		// sprites and Downtown gives Urban ones.
		Program.Command("set LevelSectionEdit m_bMakeWorldPolaris true");
		Assert.Equal("BluefallMidLarge", mid.CurrentSprite.name);
		Assert.Equal("BluefallGroundTile", Tile("Ledge", 3).GetComponent<tk2dSprite>().CurrentSprite.name);
		Program.Command("set LevelSectionEdit m_bMakeWorldDowntown true");
		Assert.Equal("UrbanStartShort", Tile("Bridge", 0).GetComponent<tk2dSprite>().CurrentSprite.name);
	}

	[Fact]
	public void StrippedTilesKeepTheirSpriteIdAndGetItBack()
	{
		Start(true);
		GameObject tile = Tile("Bridge", 1);
		int id = tile.GetComponent<tk2dSprite>().spriteId;
		// A null entry at the head of the block list checks that stripping and restoring step past
		// it.
		Program.Find("Bridge").GetComponent<Platform>().m_BlockList.Insert(0, null);
		Program.Command("set LevelSectionEdit m_RemoveMaterials true");
		Assert.Null(tile.GetComponent<tk2dSprite>());
		Assert.False(tile.renderer.enabled);
		// Stripping removes the sprite component and hides the renderer but keeps the sprite id on
		// PlatformTile, which is what the add step reads to rebuild the sprite.
		Assert.Equal(id, tile.GetComponent<PlatformTile>().m_TileSprite);
		Program.Command("set LevelSectionEdit m_AddMaterials true");
		tk2dSprite sprite = tile.GetComponent<tk2dSprite>();
		Assert.Equal("BluefallEndShort", sprite.CurrentSprite.name);
		Assert.Equal("WoodlandTiles", sprite.Collection.name);
		Assert.True(tile.renderer.enabled);
		Assert.NotNull(tile.renderer.sharedMaterial);
	}

	[Fact]
	public void TriggerMakesItsOwnTriggerBoxAndClearsItsListOnce()
	{
		Start(true);
		PlatformAnimationTrigger trigger = Object.FindObjectOfType<PlatformAnimationTrigger>();
		Assert.True(trigger.GetComponent<BoxCollider>().isTrigger);
		// The trigger box is set up when the scene loads: a kinematic, gravity-free body and a 200
		// by 1000 by 1000 trigger.
		Assert.Equal(new Vector3(200, 1000, 1000), trigger.GetComponent<BoxCollider>().size);
		Assert.True(trigger.rigidbody.isKinematic);
		Assert.False(trigger.rigidbody.useGravity);
		Program.Command("set PlatformAnimationTrigger m_bClearList true");
		Assert.Empty(trigger.m_ListOfPlatform);
		Assert.False(trigger.m_bClearList);
	}

	[Fact]
	public void PlayedTheToolIsGoneAndBackgroundsPassingTheScreenGoBehindTheLast()
	{
		Start(false);
		Assert.Null(Object.FindObjectOfType<LevelSectionEdit>());
		List<Transform> chain = BackgroundManager.instance.m_BgLevelsList[0].m_BgTransformList;
		// last is captured before play because the list is reordered as backgrounds scroll off.
		Transform first = chain[0], last = chain[2];
		// Each background begins where the previous one's end marker is, within 0.1.
		Assert.Equal(first.GetComponent<MovingBackground>().m_EndOfBG.position.x, chain[1].position.x, 0.1f);
		Play.Seconds(5f);
		// After 5 seconds the first background has moved to the end of the chain and is placed at
		// the former last one's end.
		Assert.Same(first, chain[2]);
		Assert.Equal(last.GetComponent<MovingBackground>().m_EndOfBG.position.x, first.position.x, 0.1f);
	}

	[Fact]
	public void OnboardingHomeLeavesAtOnce()
	{
		Play.Fresh();
		Play.Scene<Tutorial>(t => t.m_AndroidListOfTextures = new List<Material> { new Material(), new Material() });
		// No Play.Seconds follows the tap, so the home button must load PlanetSelect at once.
		Engine.Frame();
		Program.Command("tap m_HomeButton");
		Assert.Equal("PlanetSelect", Application.loadedLevelName);
	}

	/// <summary>
	/// The one-second wait lets the pushed scene finish loading before the test taps anything.
	/// </summary>
	private static void Push(string scene)
	{
		SceneManager.PushScene(scene, true);
		Play.Seconds(1f);
	}

	[Fact]
	public void TheLevelMapLoadsAndItsMarkerWalksNoFurtherThanTheCurrentLevel()
	{
		string output = Run.Example(Run.ReturningPlayer(), "wait 3;inspect m_CurrentLevel", null, "MapProgressionScene");
		Assert.DoesNotContain("[Exception]", output);
		Assert.Contains("MapProgression/m_CurrentLevel at (0.0, 0.0, 0.0)", output);
	}

	[Fact]
	public void MapMarkerWithNoEnergyOffersARefillThenOpensTheLobbyAndBackPops()
	{
		Play.Game(Run.ReturningPlayer(), "GameModeScene");
		Push("MapProgressionScene");
		// With zero energy, tapping the marker must show the refill popup instead of opening the
		// lobby.
		PlayerProfile.CurrentEnergyPoints = 0;
		Program.Command("tap m_CurrentLevel");
		PopUp popup = Object.FindObjectOfType<PopUp>();
		Assert.Equal("You ran out of energy. Refill to continue.", popup.m_Message.text);
		Program.Command("tap m_OkButton");
		// Confirming refills to the maximum and updates the HUD label before the second tap
		// succeeds.
		Assert.Equal(PlayerProfile.MaxEnergyPoints, PlayerProfile.CurrentEnergyPoints);
		Assert.Equal(PlayerProfile.MaxEnergyPoints.ToString(), Program.Find("m_CurrentEnergyPoints").GetComponent<UILabel>().text);
		Assert.False(popup.gameObject.activeSelf);
		Program.Command("tap m_CurrentLevel");
		Play.Seconds(1f);
		Assert.Equal("SingleplayerLobby", Application.loadedLevelName);
		Assert.Equal(ZoneManager.CurrentLevelNumber, GameManager.Instance.m_CurrentGamePlayLevelNumber);
		SceneManager.PopScene(true);
		Play.Seconds(1f);
		Program.Command("tap MapProgression/m_BackButton");
		Play.Seconds(1f);
		Assert.Equal("GameModeScene", Application.loadedLevelName);
	}

	[Fact]
	public void TheLevelMapsEnergyGainsAPointPerRefillPeriodSinceTheLastRace()
	{
		// Starting at 1 point with the last race 25 minutes ago, loading the map must give 3, a
		// gain of two refill periods.
		Play.Game(MapTests.Player("current_energy", 1, "last_played_time", System.DateTime.Now.AddMinutes(-25).Ticks), "MapProgressionScene");
		Play.Seconds(1f);
		Assert.Equal(3, PlayerProfile.CurrentEnergyPoints);
		Assert.Equal("3", Program.Find("m_CurrentEnergyPoints").GetComponent<UILabel>().text);
	}

	[Fact]
	public void GameModesOpenTheirScenesBackPopsAndTheHudShowsTheProfile()
	{
		Play.Game(Run.ReturningPlayer(), "MapProgressionScene");
		Push("GameModeScene");
		// 4321 is the coin count from the returning player's profile.
		Assert.Equal("4321", Program.Find("m_CoinsCount").GetComponent<UILabel>().text);
		Program.Command("tap GameModeSection/m_BackButton");
		Play.Seconds(1f);
		Assert.Equal("MapProgressionScene", Application.loadedLevelName);
		Push("GameModeScene");
		// Each mode button also sets GameManager's mode, so the scene is pushed again before each
		// tap.
		Program.Command("tap m_SinglePlayerButton");
		Play.Seconds(1f);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		Assert.Equal(GameMode.SinglePlayer, GameManager.Instance.m_GameMode);
		Push("GameModeScene");
		Program.Command("tap m_MultiPlayerButton");
		Play.Seconds(1f);
		Assert.Equal("MoviePlayerScene", Application.loadedLevelName);
		Assert.Equal(GameMode.Multiplayer, GameManager.Instance.m_GameMode);
	}

	[Fact]
	public void GhostRecorderSamplesTheRunningPlayerAnewEachRaceAndNothingInAGhostReplay()
	{
		RaceTests.FirstRace();
		Play.Seconds(1f);
		List<DataFeed> samples = GhostingInterface.instance.m_DataFeedList;
		Transform player = GameManager.Instance.m_IngameHumanPlayer.transform;
		// The 50th-from-last and last samples are 49 intervals apart, so 0.98 s between them means
		// about 0.02 s per sample.
		DataFeed last = samples[samples.Count - 1], earlier = samples[samples.Count - 50];
		Assert.Equal(player.position.x, last.m_PlayerPosition.x, 5f);
		Assert.True(last.m_PlayerPosition.x > earlier.m_PlayerPosition.x + 100f);
		Assert.Equal(0.98f, last.m_TimeElapsedAfterSpawn - earlier.m_TimeElapsedAfterSpawn, 0.02f);
		Program.Command("tap m_PauseButton");
		Program.Command("tap m_ReplayButton");
		Play.Seconds(2f);
		// Replay restarts recording: after 2 seconds the newest sample is within 0–2 s of spawn
		// and the list holds at most 120 entries.
		Assert.InRange(samples[samples.Count - 1].m_TimeElapsedAfterSpawn, 0f, 2f);
		Assert.InRange(samples.Count, 1, 120);
		// In GhostPlay the recorder must add nothing, so the count stays the same over half a
		// second.
		GameManager.Instance.m_GameState = GameState.GhostPlay;
		int count = samples.Count;
		Play.Seconds(0.5f);
		Assert.Equal(count, samples.Count);
	}
}

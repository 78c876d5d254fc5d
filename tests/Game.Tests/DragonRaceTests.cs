/*
 * End-to-end tests of the dragon race in MainScene. Each test loads the scene through Play.Game,
 * drives it with touch and tap commands, and advances game time with waits. It then reads
 * GameControllerScript.instance, the racers held by RacePositionManager, GUIManager's label and
 * final panel, the save data and PlayerProfile. Helpers place racers across the finish line in a
 * chosen order, and run the race ad from the menu through to closing it.
 */
using System.Collections.Generic;
using DragonVale.Constants;
using UnityEngine;
using Xunit;

/// <summary>
/// The dragon race cross-promotion (MainScene): the start with the selected dragon, the countdown, the
/// finish in order with its reward, and where closing it leads.
/// </summary>
public class DragonRaceTests
{
	static GameControllerScript Race(string data)
	{
		Play.Game(data, "MainScene");
		return GameControllerScript.instance;
	}

	static List<GameObject> Racers(GameControllerScript game)
	{
		return game.RacePositionManager.GetComponent<RacePositionManager>().Players;
	}

	static string GameLabelAfter(float seconds)
	{
		Engine.Wait(seconds);
		return GUIManager.instance.m_GameLabel.text;
	}

	[Fact]
	public void TheSelectedDragonRacesThreeOpponentsAfterReadySetGoAndTheCameraFollowsIt()
	{
		string data = Play.Fresh();
		// The dragon choice is saved before loading so the scene spawns CopperSpine as the player.
		SaveData.SaveIntData("DragonSelection", 2);
		GameControllerScript game = Race(data);
		List<GameObject> racers = Racers(game);
		Assert.Equal("CopperSpinePrefab(Clone)", racers[0].name);
		Assert.Equal("Player", racers[0].tag);
		Assert.Equal(game.PlayerGameStartPosition, racers[0].transform.position);
		Assert.Equal(new string[] { "ForgeSpinePrefab(Clone)", "IceSpinePrefab(Clone)", "FireSpinePrefab(Clone)" }, game.Opponents.ConvertAll(o => o.name).ToArray());
		Assert.False(game.Opponents[0].activeSelf);

		// The first touch activates the opponents at their start positions, in the order 1, 4, 2.
		Program.Command("touch");
		Assert.True(game.Opponents.TrueForAll(o => o.activeSelf));
		Assert.Equal(game.Opponent1GameStartPosition, game.Opponents[0].transform.position);
		Assert.Equal(game.Opponent4GameStartPosition, game.Opponents[1].transform.position);
		Assert.Equal(game.Opponent2GameStartPosition, game.Opponents[2].transform.position);
		// The countdown: READY at 2.2 s, SET one second later with the race not yet started, then
		// GO 1.2 s after that.
		Assert.Equal("READY!", GameLabelAfter(2.2f));
		Assert.Equal("SET!", GameLabelAfter(1f));
		Assert.False(game.hasRaceStarted);
		Assert.Equal("GO!", GameLabelAfter(1.2f));
		Engine.Wait(2f);
		Assert.True(racers[0].transform.position.x > 300f);
		// Two seconds into the race the player is past x 300, and the camera matches its x.
		Assert.Equal(racers[0].transform.position.x, Camera.main.transform.position.x);
	}

	[Fact]
	public void ABoostedPlayerFinishesFirstWithTheWinSoundAndFireworksThenTheChestPaysAndTheFinalPanelShows()
	{
		GameControllerScript game = Race(Play.Fresh());
		GameObject player = Racers(game)[0];
		Program.Command("touch");
		Engine.Wait(4.5f);
		// Touching every 0.4 s boosts the player until it reaches the finish line.
		while (!player.GetComponent<PlayerScript>().reachedFinishLine)
		{
			Program.Command("touch");
			Engine.Wait(0.4f);
		}
		Assert.Equal("dragonvale_races_race_win", GameManager.Instance.GetComponent<AudioSource>().lastOneShot.name);
		Assert.Equal(1, game.PlayerPosition);
		Assert.NotNull(GameObject.Find("Fireworks(Clone)"));

		// Waits up to 30 for the final panel. First place pays 100 on top of the starting 1000
		// coins.
		Assert.True(Play.Until(() => GUIManager.instance.m_FinalPanel.activeSelf, 30));
		Assert.Equal(1100, PlayerProfile.Coins);
		Assert.Equal("chest_02", game.TreasureChest.GetComponent<UISprite>().spriteName);
		Assert.Equal(0.8f, game.TreasureChest.transform.localScale.x, 3);
		Assert.True(game.RewardEffect.activeInHierarchy);
		Assert.Equal(1, SaveData.GetIntData("PlayerPosition"));
	}

	// Racers put across the finish line one after another, the player as the given one of the four.
	static void Finish(GameControllerScript game, int playerPlace)
	{
		// Opponents in their list order with the player inserted at its place; for place 2 the
		// order is opponent 0, player, opponent 1, opponent 2.
		List<GameObject> order = new List<GameObject>(game.Opponents);
		order.Insert(playerPlace - 1, Racers(game)[0]);
		GameObject line = GameObject.FindGameObjectWithTag("FinishLine");
		foreach (GameObject racer in order)
		{
			racer.transform.position = line.transform.position;
			// Two frames per racer let each crossing register before the next one.
			Engine.Frames(2);
		}
	}

	[Fact]
	public void RacersTakePlacesInTheOrderTheyCrossAndPlacesOneToThreePayOneHundredCoins()
	{
		string[] sounds = { "win", "place", "place", "lose" };
		for (int place = 1; place <= 4; place++)
		{
			GameControllerScript game = Race(Play.Fresh());
			Program.Command("touch");
			Engine.Wait(4.5f);
			Finish(game, place);
			Assert.Equal(place, game.PlayerPosition);
			// Places map to the sounds win, place, place and lose.
			Assert.Equal("dragonvale_races_race_" + sounds[place - 1], GameManager.Instance.GetComponent<AudioSource>().lastOneShot.name);
			List<int> others = new List<int> { 1, 2, 3, 4 };
			others.Remove(place);
			// The opponents take the remaining places in the order they crossed.
			Assert.Equal(others, game.Opponents.ConvertAll(o => o.GetComponent<PlayerScript>().PlayerPosition));
			Assert.True(Play.Until(() => GUIManager.instance.m_FinalPanel.activeSelf, 30));
			Assert.Equal(place <= 3 ? 1100 : 1000, PlayerProfile.Coins);
			Assert.Equal(place <= 3, game.RewardEffect.activeInHierarchy);
		}
	}

	// The ad shown as the game shows it, raced to its end and closed.
	static void ShowRaceAdAndCloseIt(int slot)
	{
		// The slot index chooses which ad ShowAd presents; both slots used here open MainScene.
		PlayerPrefs.SetInt("AdDisplayIndex", slot);
		AdManagerScript.ShowAd();
		Engine.Wait(1f);
		Assert.Equal("MainScene", Application.loadedLevelName);
		Program.Command("touch");
		Assert.True(Play.Until(() => GUIManager.instance.m_FinalPanel.activeSelf, 40));
		Program.Command("tap m_CloseButton");
		Engine.Wait(1f);
	}

	[Fact]
	public void ClosingTheAdGoesToTheMapOrAfterARaceReplaysItForOneEnergy()
	{
		Play.Game(Run.ReturningPlayer(), "MainMenu");
		ShowRaceAdAndCloseIt(AdManagerScript.AD_DVALE_RACE);
		Assert.Equal("ZoneSelectionScene", Application.loadedLevelName);
		Assert.Equal(GameState.Menu, GameManager.Instance.m_GameState);

		// After a race in single-player level 3, closing the ad reloads Woodland3 for play and
		// takes one energy point.
		GameManager.Instance.didStartAdAfterRace = true;
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		GameManager.Instance.m_CurrentGamePlayLevelNumber = 3;
		ShowRaceAdAndCloseIt(AdManagerScript.AD_DVALE_HATCH);
		Assert.Equal("Woodland3", Application.loadedLevelName);
		Assert.Equal(GameState.GamePlay, GameManager.Instance.m_GameState);
		Assert.Equal(PlayerProfile.MaxEnergyPoints - 1, PlayerProfile.CurrentEnergyPoints);
	}
}

/*
 * Drives the example game through its command script against the sample server file, covering
 * friends, gifts and friends' best times. Each test starts a returning player, runs taps and
 * waits, then matches the printed screens and the server log. TiredPlayer gives a player with
 * little energy who has already had today's daily reward, so the reward popup never takes the
 * first tap. SignIn is prepended to a script when a test needs a signed-in player before it
 * reaches the map.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, gifts and friends' times, run through the example on the game-server stand-in.
/// </summary>
public class FriendsTests
{
	// The sample server file README names, beside the example.
	static string SampleServer
	{
		// Climbs from the test binaries' folder until it finds the solution file. If no ancestor
		// holds it, folder.Parent eventually yields null and the loop throws.
		get
		{
			DirectoryInfo folder = new DirectoryInfo(System.AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(folder.FullName, "Game.slnx")))
				folder = folder.Parent;
			return Path.Combine(folder.FullName, "example", "server.json");
		}
	}

	[Fact]
	public void FriendsCornerListsEachFriendsStatsOrTheNoFriendsLabel()
	{
		// Runs once with the sample server and once without it. Only the server run has friends to
		// list.
		string output = Run.Example(Run.ReturningPlayer(), "tap m_FriendsButton;wait 1;show;tap m_BackButton;wait 1;show", SampleServer);
		// Each friend row is printed under this path, so prefixing it ties every field to a friend
		// row rather than to another label with the same name.
		string row = "FriendsCornerScene/m_ScoresDragablePanel/m_ScoresGrid/FriendsCornerScoreItem(Clone)/";
		Assert.Contains(row + "m_PlayerName: Ann", output);
		Assert.Contains(row + "m_WinPercentage: Win : 41%", output);
		Assert.Contains(row + "m_ZoneNumber: 2", output);
		// A friend the server has no race stats for shows the overlay instead of them.
		Assert.Matches("m_PlayerName: Cy\n[^\n]*m_TrophiesCount: 0\n[^\n]*m_ZoneNumber: 1\n[^\n]*m_Overlay/Text: No races yet", output);
		// The back button must return to the main menu, so the friends screen has to be printed
		// before the menu.
		Assert.Matches("(?s)scene: FriendsCornerScene.*scene: MainMenu", output);
		Assert.DoesNotContain("No friends found", output);
		// With no server file there are no friends, so the empty-list label appears instead of
		// rows.
		Assert.Contains("m_NoFriendsFoundMessage: No friends found", Run.Example(Run.ReturningPlayer(), "tap m_FriendsButton;wait 1;show"));
	}

	// A returning player with two energy points who has had today's daily reward.
	static string TiredPlayer()
	{
		// Leaves two points free below the maximum, so an accepted energy gift shows up as one
		// more point.
		return MapTests.Player("current_energy", 2, "daily_reward_last", Util.CurrentUTCTimestamp);
	}

	/// <summary>
	/// Signs in from settings and waits two frames before closing, so the login has finished before
	/// the next tap.
	/// </summary>
	const string SignIn = "tap m_SettingsButton;tap m_FacebookButton;frames 2;tap m_DoneButton;";

	[Fact]
	public void AskingFriendsForEnergySignsInFirstThenAsksTheCheckedOnes()
	{
		// The first show is taken before sign-in, to catch the login prompt. After sign-in the
		// check box named #2 is tapped to clear it, so only the remaining checked friends are
		// asked.
		string output = Run.Example(TiredPlayer(), "tap m_EnergyButton;frames 2;tap m_AskFriendButton;frames 2;show;tap m_FacebookLoginButton;frames 3;show;"
			+ "tap m_CheckBox#2;tap m_HelpButton;frames 2", SampleServer, "ZoneSelectionScene");
		Assert.Contains("m_FacebookLoginButton/m_Message: Login to get free lives from your friends", output);
		// Friends are listed in this order, which the (?s) pattern enforces across lines.
		Assert.Matches("(?s)GiftItem\\(Clone\\)/m_FriendsName: Ann Lee.*GiftItem\\(Clone\\)/m_FriendsName: Bo Chen.*GiftItem\\(Clone\\)/m_FriendsName: Cy Diaz", output);
		Assert.Contains("[Server] energy asked of Ann Lee", output);
		Assert.Contains("[Server] energy asked of Cy Diaz", output);
		// Bo Chen's box was cleared, so no request may go to him.
		Assert.DoesNotContain("energy asked of Bo Chen", output);
	}

	[Fact]
	public void GiftsWaitingOnTheMapAreAcceptedThenFriendsRequestsAnswered()
	{
		string data = TiredPlayer();
		// The first map visit accepts the waiting gift. Backing out and returning brings up the
		// second popup, which answers a friend's request.
		string output = Run.Example(data, SignIn + "tap m_PlayButton;wait 1;show;tap m_HelpButton;frames 2;show;"
			+ "tap ZoneSelectionScene/m_BackButton;wait 1;tap m_PlayButton;wait 1;show;tap m_HelpButton;frames 2", SampleServer);
		Assert.Matches("(?s)m_Header: You have gifts.*m_FriendsName: Ann Lee\n[^\n]*m_Details: sent you energy", output);
		Assert.Contains("[Server] 1 gifts accepted", output);
		// The third point lights up: the gift raised the energy from 2 to 3.
		Assert.Contains("EnergyBar/m_EnergyPointsList2: energy", output);
		Assert.Matches("(?s)m_Header: Help your friends.*m_FriendsName: Bo Chen\n[^\n]*m_Details: asks you for energy", output);
		Assert.Contains("[Server] energy sent to Bo Chen", output);
		// Sending energy to a friend does not cost the player any: 2 + 1 accepted gift = 3 in the
		// save.
		Assert.Equal(3, Run.Saved(data).GetInt("current_energy"));
	}

	[Fact]
	public void FriendsBestTimesAndStarsShowOnTheLevelsChallengeAndResultsScreens()
	{
		// Closes the gift popup that the signed-in map shows, so the tap reaches Level1. The waits
		// cover the challenge screen's load and the whole race up to the results.
		string output = Run.Example(TiredPlayer(), SignIn + "tap m_PlayButton;wait 1;tap FriendsGiftPopup(Clone)/m_CloseButton;tap Level1;wait 4;show;"
			+ "tap m_PlayButton;wait 6;touch;wait 14;show", SampleServer);
		// Splitting on "scene: " leaves the text before the first screen plus one piece per
		// screen, so 3 pieces means exactly two screens were printed.
		string[] screens = output.Split(new string[] { "scene: " }, System.StringSplitOptions.None);
		Assert.Equal(3, screens.Length);
		foreach (string screen in new string[] { screens[1], screens[2] })
		{
			// Fastest first, each with the challenges they completed there.
			Assert.Matches("Friend0/m_StarsList0: Star\n[^\n]*Friend0/m_StarsList1: Star\n[^\n]*Friend0/m_StarsList2: Star\n[^\n]*Friend0/m_Time: 38.75", screen);
			// The second friend's grey third star marks a challenge not completed, and the 41.5
			// time places that friend after 38.75.
			Assert.Matches("Friend1/m_StarsList1: Star\n[^\n]*Friend1/m_StarsList2: star_grey\n[^\n]*Friend1/m_Time: 41.5", screen);
		}
		Assert.StartsWith("ChallengeScene", screens[1]);
		Assert.StartsWith("WinningScreen", screens[2]);
	}
}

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
		string output = Run.Example(Run.ReturningPlayer(), "tap m_FriendsButton;wait 1;show;tap m_BackButton;wait 1;show", SampleServer);
		string row = "FriendsCornerScene/m_ScoresDragablePanel/m_ScoresGrid/FriendsCornerScoreItem(Clone)/";
		Assert.Contains(row + "m_PlayerName: Ann", output);
		Assert.Contains(row + "m_WinPercentage: Win : 41%", output);
		Assert.Contains(row + "m_ZoneNumber: 2", output);
		// A friend the server has no race stats for shows the overlay instead of them.
		Assert.Matches("m_PlayerName: Cy\n[^\n]*m_TrophiesCount: 0\n[^\n]*m_ZoneNumber: 1\n[^\n]*m_Overlay/Text: No races yet", output);
		Assert.Matches("(?s)scene: FriendsCornerScene.*scene: MainMenu", output);
		Assert.DoesNotContain("No friends found", output);
		Assert.Contains("m_NoFriendsFoundMessage: No friends found", Run.Example(Run.ReturningPlayer(), "tap m_FriendsButton;wait 1;show"));
	}
}

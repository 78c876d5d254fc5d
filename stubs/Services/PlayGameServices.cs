// Stand-in for the Play Game Services plugin (a sign-in service): authenticate signs in one local player
// at once and reports success; achievements are kept in memory and showing them prints them.
using System;
using System.Collections.Generic;

/// <summary>
/// Sign-in state and achievements live in shared static fields, and authenticate raises
/// GPGManager's success event at once.
/// </summary>
public enum GPGToastPlacement
{
	TOP
}

public class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void Authenticated(string playerId)
	{
		if (authenticationSucceededEvent != null)
			authenticationSucceededEvent(playerId);
	}
}

public class PlayGameServices
{
	const string LOCAL_PLAYER_ID = "local-player";

	static bool _SignedIn;
	static readonly List<string> _Unlocked = new List<string>();
	static readonly Dictionary<string, int> _Steps = new Dictionary<string, int>();

	public static void setToastSettings(GPGToastPlacement placement)
	{
	}

	public static void enableDebugLog(bool shouldEnable)
	{
	}

	public static void authenticate()
	{
		_SignedIn = true;
		GPGManager.Authenticated(LOCAL_PLAYER_ID);
	}

	public static void signOut()
	{
		_SignedIn = false;
	}

	public static bool isSignedIn()
	{
		return _SignedIn;
	}

	public static void reloadAchievementAndLeaderboardData()
	{
	}

	public static void showAchievements()
	{
		List<string> shown = new List<string>(_Unlocked);
		foreach (KeyValuePair<string, int> step in _Steps)
			shown.Add(step.Key + " (" + step.Value + ")");
		Util.Log("[Achievements] " + (shown.Count > 0 ? string.Join(", ", shown.ToArray()) : "none yet"));
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!_Unlocked.Contains(achievementId))
			_Unlocked.Add(achievementId);
	}

	/// <summary>
	/// Steps only add up here, with no limit, unlike Play Games, which unlocks the achievement once
	/// its total is reached.
	/// </summary>
	public static void incrementAchievement(string achievementId, int numSteps)
	{
		int steps;
		_Steps.TryGetValue(achievementId, out steps);
		_Steps[achievementId] = steps + numSteps;
	}
}

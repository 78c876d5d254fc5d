// Stand-in for the project's Facebook wrapper (a sign-in service): no Facebook is reached. It starts
// signed out; Login signs in one local player and answers, on the next frame as a service does, Success,
// or AlreadyExists with the online profile when the game-server stand-in holds one for that player that
// this device is not linked to. The invite dialog invites every friend the game-server stand-in knows;
// the share dialog is printed.
using System;
using System.Collections.Generic;

public class FacebookSDK
{
	public const string LOCAL_PLAYER_ID = "local-player";
	public const string LOCAL_PLAYER_FIRST_NAME = "Player";

	public static int FacebookFailureCount;

	bool m_LoggedIn;

	public bool IsLoggedIn { get { return m_LoggedIn; } }
	public string UserId { get { return m_LoggedIn ? LOCAL_PLAYER_ID : string.Empty; } }
	public string FirstName { get { return m_LoggedIn ? LOCAL_PLAYER_FIRST_NAME : string.Empty; } }

	public bool CheckIfSessionIsValid()
	{
		return m_LoggedIn;
	}

	public void Login(Action<FacebookAuthStatus, IDictionary<string, object>> callback)
	{
		m_LoggedIn = true;
		// The login's answer comes on the next frame.
		NextFrame.Answer(delegate
		{
			IDictionary<string, object> online = SocialManager.StoredProfile(LOCAL_PLAYER_ID);
			if (online != null && !SocialManager.IsDeviceLinked(LOCAL_PLAYER_ID))
			{
				callback(FacebookAuthStatus.AlreadyExists, online);
				return;
			}
			SocialManager.LinkDevice(LOCAL_PLAYER_ID);
			callback(FacebookAuthStatus.Success, UserProfile());
		});
	}

	// The invite dialog: the player invites the friends the game server knows; the answer comes on the
	// next frame with their ids.
	public void ShowInviteDialog(Action<List<string>> callback)
	{
		NextFrame.Answer(delegate { SocialManager.GetFriendsPlayingForRequest(friends => callback(friends.ConvertAll(f => f.Id))); });
	}

	public void Logout()
	{
		m_LoggedIn = false;
	}

	// The share dialog is printed instead of opening.
	public void ShowShareDialog()
	{
		Util.Log("[Facebook] share dialog for " + FirstName);
	}

	public void LoadUserProfile(Action<IDictionary<string, object>> callback)
	{
		callback(m_LoggedIn ? UserProfile() : null);
	}

	IDictionary<string, object> UserProfile()
	{
		Dictionary<string, object> profile = new Dictionary<string, object>();
		profile.Add("id", LOCAL_PLAYER_ID);
		profile.Add("first_name", LOCAL_PLAYER_FIRST_NAME);
		return profile;
	}
}

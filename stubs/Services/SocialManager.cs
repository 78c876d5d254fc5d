// Stand-in for the project's game-server wrapper: an in-memory server. Its online profiles are read at
// start from the JSON file that env GAME_SERVER names ({"profiles": {"<player id>": {"current_zone": 3,
// "coins": 5000, ...}}}), else it holds none, and so are its settings ({"settings": {"latest_version": 1.3,
// "force_update": true, "detailed_stats": true}}, else none of them); its clock is the machine's. A device is linked to a player's
// online profile once it syncs to it or restores from it (kept in LocalStorage "facebook_user_id").
using System;
using System.Collections.Generic;
using System.IO;

public class SocialManager
{
	static readonly string[] PROFILE_KEYS = { "current_zone", "current_trophies", "coins", "current_gems", "player_name", "current_character", "characters_owned" };

	static Dictionary<string, IDictionary<string, object>> _Profiles;
	static IDictionary<string, object> _Settings;

	static Dictionary<string, IDictionary<string, object>> Profiles
	{
		get
		{
			if (_Profiles == null)
				Load();
			return _Profiles;
		}
	}

	static void Load()
	{
		_Profiles = new Dictionary<string, IDictionary<string, object>>();
		_Settings = new Dictionary<string, object>();
		string file = Environment.GetEnvironmentVariable("GAME_SERVER");
		if (string.IsNullOrEmpty(file) || !File.Exists(file))
			return;
		IDictionary<string, object> server = (IDictionary<string, object>)SimpleJson.SimpleJson.DeserializeObject(File.ReadAllText(file));
		if (server.ContainsKey("profiles"))
		{
			foreach (KeyValuePair<string, object> profile in (IDictionary<string, object>)server["profiles"])
				_Profiles[profile.Key] = (IDictionary<string, object>)profile.Value;
		}
		if (server.ContainsKey("settings"))
			_Settings = (IDictionary<string, object>)server["settings"];
	}

	// A setting of the server, or the given default when it has none.
	static object Setting(string key, object fallback)
	{
		if (_Profiles == null)
			Load();
		return _Settings.ContainsKey(key) ? _Settings[key] : fallback;
	}

	internal static IDictionary<string, object> StoredProfile(string playerId)
	{
		IDictionary<string, object> profile;
		return Profiles.TryGetValue(playerId, out profile) ? profile : null;
	}

	internal static bool IsDeviceLinked(string playerId)
	{
		return LocalStorage.Instance.GetString("facebook_user_id") == playerId;
	}

	internal static void LinkDevice(string playerId)
	{
		LocalStorage.Instance.SetString("facebook_user_id", playerId);
	}

	public static void GetTimeUTC(Action<int> callback)
	{
		callback(Util.CurrentUTCTimestamp);
	}

	public static void GetSettingsDetailStats(Action<bool> callback)
	{
		callback(Convert.ToBoolean(Setting("detailed_stats", false)));
	}

	public static void GetLatestVersion(Action<float, bool> callback)
	{
		callback(Convert.ToSingle(Setting("latest_version", 0f), System.Globalization.CultureInfo.InvariantCulture), Convert.ToBoolean(Setting("force_update", false)));
	}

	// Uploads the local progress as the signed-in player's online profile.
	public static void SyncProfile(Action<bool> callback)
	{
		string playerId = GameManager.Instance.Facebook.UserId;
		if (string.IsNullOrEmpty(playerId))
		{
			callback(false);
			return;
		}
		Dictionary<string, object> profile = new Dictionary<string, object>();
		foreach (string key in PROFILE_KEYS)
			profile[key] = LocalStorage.Instance.GetString(key);
		Profiles[playerId] = profile;
		LinkDevice(playerId);
		callback(true);
	}

	// Writes an online profile into the local one.
	public static bool RestoreProfile(IDictionary<string, object> profile)
	{
		if (profile == null)
			return false;
		foreach (string key in PROFILE_KEYS)
		{
			if (profile.ContainsKey(key) && profile[key] != null)
				LocalStorage.Instance.SetString(key, Convert.ToString(profile[key], System.Globalization.CultureInfo.InvariantCulture));
		}
		LinkDevice(GameManager.Instance.Facebook.UserId);
		PlayerProfile.Save();
		return true;
	}
}

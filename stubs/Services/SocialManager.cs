// Stand-in for the project's game-server wrapper: an in-memory server. Its online profiles are read at
// start from the JSON file that env GAME_SERVER names ({"profiles": {"<player id>": {"current_zone": 3,
// "coins": 5000, ...}}}), else it holds none, and so are its settings ({"settings": {"latest_version": 1.3,
// "force_update": true, "detailed_stats": true}}, else none of them), the player's friends ({"friends":
// [{"id": "1001", "name": "Ann Lee", "first_name": "Ann", "trophies": 40, "zone": 2, "races": 12,
// "wins": 5, "hits": 30, "deaths": 4, "levels": {"1": {"bt": 41.5, "cc": [1, 0, 1]}}}]}, a stat left
// out reads "NA") and the gifts waiting for the player ({"gifts": [{"from": "1001", "name": "Ann",
// "type": "energy"}, {"from": "1002", "type": "request"}]}); its clock is the machine's. The friend and
// gift calls answer on the next frame, as a server does. A device is linked to a player's online profile
// once it syncs to it or restores from it (kept in LocalStorage "facebook_user_id").
using System;
using System.Collections.Generic;
using System.IO;

public class SocialManager
{
	static readonly string[] PROFILE_KEYS = { "current_zone", "current_trophies", "coins", "current_gems", "player_name", "current_character", "characters_owned" };

	static Dictionary<string, IDictionary<string, object>> _Profiles;
	static IDictionary<string, object> _Settings;
	static List<IDictionary<string, object>> _Friends;
	static List<Gift> _Gifts;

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
		_Friends = new List<IDictionary<string, object>>();
		_Gifts = new List<Gift>();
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
		if (server.ContainsKey("friends"))
		{
			foreach (object friend in (List<object>)server["friends"])
				_Friends.Add((IDictionary<string, object>)friend);
		}
		if (server.ContainsKey("gifts"))
		{
			foreach (object gift in (List<object>)server["gifts"])
				_Gifts.Add(new Gift((IDictionary<string, object>)gift));
		}
	}

	// The friends as the server file gives them.
	static List<IDictionary<string, object>> FriendRows
	{
		get
		{
			if (_Profiles == null)
				Load();
			return _Friends;
		}
	}

	static List<FacebookFriend> Friends
	{
		get { return FriendRows.ConvertAll(f => new FacebookFriend(f)); }
	}

	static List<Gift> Gifts
	{
		get
		{
			if (_Profiles == null)
				Load();
			return _Gifts;
		}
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

	public static void SyncAll(Action<bool> callback)
	{
		SyncProfile(callback);
	}

	public static void Backup(Action<bool> callback)
	{
		SyncProfile(callback);
	}

	public static void GetFriendsCorner(Action<List<FacebookFriend>> callback)
	{
		NextFrame.Answer(delegate { callback(Friends); });
	}

	public static void GetFriendsPlayingForRequest(Action<List<FacebookFriend>> callback)
	{
		NextFrame.Answer(delegate { callback(Friends); });
	}

	// Each zone gets the friends who are in it now.
	public static void GetFriendsInZones(Action<List<FacebookFriend>> callback)
	{
		List<FacebookFriend> friends = Friends;
		foreach (ZoneInfo zone in ZoneManager.AllZones)
			zone.Friends = Util.FilterList(friends, f => f.ZoneNumber == zone.Number);
		NextFrame.Answer(delegate { callback(friends); });
	}

	// The friends who have raced the level, fastest first, with their best time and challenges there.
	public static void GetFriendsInLevel(LevelInfo level, Action<List<FacebookFriend>> callback)
	{
		List<FacebookFriend> friends = new List<FacebookFriend>();
		string levelKey = level.LevelNumber.ToString();
		foreach (IDictionary<string, object> friend in FriendRows)
		{
			IDictionary<string, object> levels = friend.ContainsKey("levels") ? (IDictionary<string, object>)friend["levels"] : null;
			if (levels == null || !levels.ContainsKey(levelKey))
				continue;
			Dictionary<string, object> row = new Dictionary<string, object>(friend);
			foreach (KeyValuePair<string, object> value in (IDictionary<string, object>)levels[levelKey])
				row[value.Key] = value.Value;
			friends.Add(new FacebookFriend(row));
		}
		friends.Sort((a, b) => a.BestTime.CompareTo(b.BestTime));
		NextFrame.Answer(delegate { callback(friends); });
	}

	// The energy friends sent comes first; else their requests for energy.
	public static void GetGiftsToShow(Action<GiftPopupType, List<Gift>> callback)
	{
		List<Gift> received = Util.FilterList(Gifts, g => !g.IsRequest);
		List<Gift> requests = Util.FilterList(Gifts, g => g.IsRequest);
		NextFrame.Answer(delegate
		{
			if (received.Count > 0)
				callback(GiftPopupType.AcceptGift, received);
			else
				callback(GiftPopupType.SendGift, requests);
		});
	}

	// Each accepted gift is one energy point, up to the maximum.
	public static void GiftAccept(List<Gift> gifts, Action<bool> callback)
	{
		foreach (Gift gift in gifts)
			Gifts.Remove(gift);
		PlayerProfile.CurrentEnergyPoints = Math.Min(PlayerProfile.MaxEnergyPoints, PlayerProfile.CurrentEnergyPoints + gifts.Count);
		Util.Log("[Server] " + gifts.Count + " gifts accepted");
		NextFrame.Answer(delegate { callback(true); });
	}

	// The checked requests are answered with energy; the others are passed over. Both leave the server.
	public static void GiftSend(List<Gift> selected, List<Gift> unselected, Action<bool> callback)
	{
		foreach (Gift gift in selected)
		{
			Gifts.Remove(gift);
			Util.Log("[Server] energy sent to " + gift.Name);
		}
		if (unselected != null)
		{
			foreach (Gift gift in unselected)
				Gifts.Remove(gift);
		}
		NextFrame.Answer(delegate { callback(true); });
	}

	public static void GiftRequest(List<FacebookFriend> friends)
	{
		foreach (FacebookFriend friend in friends)
			Util.Log("[Server] energy asked of " + friend.Name);
	}
}

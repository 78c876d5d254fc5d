/*
 * Keeps the player's progress as static properties that read and write LocalStorage keys on every
 * access, with no cached copy. Setters change only the values in memory; nothing reaches the file
 * until Save calls SaveWithHash, which Initialize and ApplicationOnSuspending both do. Counts are
 * stored as ints, names as strings, times as DateTime ticks, and the owned characters as one
 * comma-joined string. Initialize must run for a new player before the values mean anything, since
 * unset ints read as 0 and unset strings as empty.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress, kept in LocalStorage: currencies, trophies, energy and its refill clock, the
/// player's and the current character's names, and the owned characters with their levels
/// ("name|level" pairs).
/// </summary>
public class PlayerProfile
{
	const int MAX_ENERGY_POINTS = 5;
	const int ENERGY_REFILL_MINUTES = 10;
	const int ENERGY_REFILL_GEMS = 10;
	const int STARTING_COINS = 1000;
	const int STARTING_GEMS = 20;

	/// <summary>
	/// The first access builds LocalStorage.Instance, which loads the save file and starts from
	/// empty when its hash fails.
	/// </summary>
	static LocalStorage Storage
	{
		get { return LocalStorage.Instance; }
	}

	/// <summary>
	/// A key that was never set reads as 0 through GetInt, so before Initialize the player has 0
	/// coins.
	/// </summary>
	public static int Coins
	{
		get { return Storage.GetInt("coins"); }
		set { Storage.SetInt("coins", value); }
	}

	public static int CurrentGems
	{
		get { return Storage.GetInt("current_gems"); }
		set { Storage.SetInt("current_gems", value); }
	}

	public static int CurrentTrophies
	{
		get { return Storage.GetInt("current_trophies"); }
		set { Storage.SetInt("current_trophies", value); }
	}

	public static string PlayerName
	{
		get { return Storage.GetString("player_name"); }
		set { Storage.SetString("player_name", value); }
	}

	public static string CurrentCharacterName
	{
		get { return Storage.GetString("current_character"); }
		set { Storage.SetString("current_character", value); }
	}

	public static Character CurrentCharacter
	{
		get { return CharacterManager.GetCharacterByName(CurrentCharacterName); }
		set { CurrentCharacterName = value.Name; }
	}

	public static int CurrentCharacterLevel
	{
		get { return GetCharacterLevel(CurrentCharacterName); }
	}

	/// <summary>
	/// The getter parses a fresh array on each call, so editing the returned tuples changes nothing
	/// stored until the array is assigned back through the setter.
	/// </summary>
	public static Tuple<string, int>[] CharactersOwnedTuple
	{
		get
		{
			List<Tuple<string, int>> owned = new List<Tuple<string, int>>();
			// RemoveEmptyEntries turns the empty string that Initialize stores into an empty array
			// instead of one blank entry.
			foreach (string pair in Storage.GetString("characters_owned").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				owned.Add(Tuple<string, int>.GetCharacterFromString(pair));
			return owned.ToArray();
		}
		set
		{
			List<string> pairs = new List<string>();
			foreach (Tuple<string, int> character in value)
				pairs.Add(character.ToString());
			Storage.SetString("characters_owned", string.Join(",", pairs.ToArray()));
		}
	}

	public static bool IsFirstTime
	{
		// Stays true until Initialize stores install_date; ClearAll makes it true again.
		get { return !Storage.HasKey("install_date"); }
	}

	public static int DaysSinceInstall
	{
		// GetTime reads a missing install date as now, so this is 0 then; TimeSpan.Days counts
		// whole days, so 36 hours gives 1.
		get { return (DateTime.Now - GetTime("install_date")).Days; }
	}

	public static int MaxEnergyPoints
	{
		get { return MAX_ENERGY_POINTS; }
	}

	public static int CurrentEnergyPoints
	{
		get { return Storage.GetInt("current_energy"); }
		set { Storage.SetInt("current_energy", value); }
	}

	// Minutes for one energy point to refill.
	public static int TimeToRefill
	{
		get { return ENERGY_REFILL_MINUTES; }
	}

	public static int GemsRequiredToRefillEnergy
	{
		get { return ENERGY_REFILL_GEMS; }
	}

	// Fills the energy for gems; the first refill marks the free first-time refill as used.
	public static void RefillEnergy()
	{
		CurrentGems -= GemsRequiredToRefillEnergy;
		CurrentEnergyPoints = MAX_ENERGY_POINTS;
		LastEnergyRefillTime = DateTime.Now;
		Storage.SetBool("is_firsttime_refill_done", true);
	}

	public static DateTime LastEnergyRefillTime
	{
		get { return GetTime("last_energy_refill_time"); }
		set { SetTime("last_energy_refill_time", value); }
	}

	public static DateTime LastPlayedTime
	{
		get { return GetTime("last_played_time"); }
		set { SetTime("last_played_time", value); }
	}

	// A time never stored reads as now.
	static DateTime GetTime(string key)
	{
		long ticks;
		// A missing or non-numeric value also falls back to now rather than throwing.
		return long.TryParse(Storage.GetString(key), out ticks) ? new DateTime(ticks) : DateTime.Now;
	}

	static void SetTime(string key, DateTime value)
	{
		Storage.SetString(key, value.Ticks.ToString());
	}

	static Tuple<string, int> FindOwned(Tuple<string, int>[] owned, string characterName)
	{
		return Util.FirstOrDefault(owned, c => c.First == characterName);
	}

	public static bool IsCharacterPurchased(string characterName)
	{
		return FindOwned(CharactersOwnedTuple, characterName) != null;
	}

	// 0 for a character not owned.
	public static int GetCharacterLevel(string characterName)
	{
		Tuple<string, int> character = FindOwned(CharactersOwnedTuple, characterName);
		return character != null ? character.Second : 0;
	}

	public static void UpgradeCharacterLevel(string characterName, int level)
	{
		Tuple<string, int>[] owned = CharactersOwnedTuple;
		Tuple<string, int> character = FindOwned(owned, characterName);
		if (character == null)
			return;
		// This changes the tuple inside the local array only; the next line writes it back to
		// storage.
		character.Second = level;
		CharactersOwnedTuple = owned;
	}

	// False when the character is owned already.
	public static bool AddCharacterToInventory(Character character)
	{
		if (IsCharacterPurchased(character.Name))
			return false;
		List<Tuple<string, int>> owned = new List<Tuple<string, int>>(CharactersOwnedTuple);
		// The level stored is the character's CurrentLevel at the moment it is added.
		owned.Add(new Tuple<string, int>(character.Name, character.CurrentLevel));
		CharactersOwnedTuple = owned.ToArray();
		return true;
	}

	// A new player: starting currencies, full energy, zone 1, no name and no character yet.
	public static void Initialize()
	{
		Coins = STARTING_COINS;
		CurrentGems = STARTING_GEMS;
		CurrentTrophies = 0;
		Storage.SetInt("current_zone", 1);
		CurrentEnergyPoints = MAX_ENERGY_POINTS;
		PlayerName = string.Empty;
		CurrentCharacterName = string.Empty;
		CharactersOwnedTuple = new Tuple<string, int>[0];
		SetTime("install_date", DateTime.Now);
		// Writes the new profile to disk at once, so a restart finds install_date and no longer
		// treats the player as first-time.
		Save();
	}

	public static void ClearAll()
	{
		Storage.DeleteAll();
	}

	public static void Save()
	{
		Storage.SaveWithHash();
	}

	public static void ApplicationOnSuspending()
	{
		// Writes every in-memory change since the last Save, which would otherwise be lost if the
		// app is closed.
		Save();
	}
}

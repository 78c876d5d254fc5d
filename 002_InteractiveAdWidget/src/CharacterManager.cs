/*
 * Loads the character catalogue from the Characters resource on first access and answers questions
 * about ownership, levels and upgrade prices. AllCharacters is sorted once at load by default
 * level, then purchased first, then coin price. Characters maps each character's atlas name to the
 * character.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CharacterManager
{
	static List<Character> _AllCharacters;
	static Dictionary<string, Character> _Characters;

	public CharacterManager()
    {
	}

	public static List<Character> AllCharacters
	{
		get
		{
			if (null == _AllCharacters)
			{
				Load();
			}
			
			return _AllCharacters;
		}
	}
	
	public static Dictionary<string, Character> Characters
	{
		get
		{
			if (null == _Characters)
			{
				Load();
			}
			
			return _Characters;
		}
	}
	
	public static List<Character> PurchasedCharacters
	{
		get
		{
			return AllCharacters.FindAll(c => c.IsPurchased);
		}
	}
	
	public static int HighestCharacterLevelOwned
	{
		get
		{
			int level = 0;
			
			foreach (Character c in PurchasedCharacters)
			{
				// Stays 0 when no character is purchased.
				level = Mathf.Max(level, c.CurrentLevel);
			}

			return level;
		}
	}

	public static int CharacterPurchaseCancelCount
	{
		get
		{
			
			return LocalStorage.Instance.GetIntOrDefault("character_purchase_cancel");
		}
		
		set
		{
			LocalStorage.Instance.SetInt("character_purchase_cancel", value);
		}
	}

	public static void Load()
	{
		_AllCharacters = Util.DeSerializeFromResource<List<Character>>("Characters");
		_Characters = new Dictionary<string, Character>();
		
		foreach(Character c in _AllCharacters)
		{
			// Dictionary.Add throws if two characters share an atlas name.
			_Characters.Add(c.CharacterAtlas, c);
		}

		// The sort runs only at load, so a purchase made later does not reorder the list.
		_AllCharacters.Sort((x, y) => {
			int value = x.DefaultLevel - y.DefaultLevel;
			if (0 == value)
			{
				// Purchased characters go first: with y purchased and x not, this gives 1, so x
				// moves after y.
				value = (y.IsPurchased ? 1 : 0) - (x.IsPurchased ? 1 : 0);
				
				if (0 == value)
				{
					value = x.Coins - y.Coins;
				}
			}
			
			return value;
		});
	}

	public static int GetCharacterUpgradeCost(int level)
	{
		List<Character> characters = GetCharactersWithLevel(level);
		// Sorting by DefaultCoins and taking element 0 gives the cheapest character of that level;
		// if no character has that level, indexing the empty list throws
		// ArgumentOutOfRangeException.
		characters.Sort((x, y) => x.DefaultCoins.CompareTo(y.DefaultCoins));

		return characters[0].DefaultCoins;
	}
	
	public static List<Character> GetCharactersWithLevel(int level)
	{
		return Util.FilterList(AllCharacters, c => c.DefaultLevel == level);
	}
	
	public static Character GetCharacterByName(string characterName)
	{
		// string.Compare here is case-sensitive and culture-aware.
		return Util.FirstOrDefault(AllCharacters, c => 0 == string.Compare(c.Name, characterName));
	}
}

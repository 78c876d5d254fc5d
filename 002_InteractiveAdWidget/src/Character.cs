/*
 * Describes one playable character loaded from XML and works out its level, prices and upgrade
 * state from the player profile and the current zone. The plain fields hold the serialized data.
 * The [XmlIgnore] properties are recomputed on every read, so their values follow the current zone
 * number and purchase state. CurrentLevel is one-based and selects the matching entry in
 * CharacterAttributeManager.AllAttributes.
 */
using System.Xml.Serialization;

using UnityEngine;

public class Character
{
	public string Name;
	public string CharacterAtlas;
	public int DefaultLevel;
	public string Quote;

	[XmlElement("Coins")]
	public int DefaultCoins;

	public string EggAtlas;
	public string TrapAtlas;
	
	public Character()
	{
	}

	[XmlIgnore]
	public int CurrentLevel
	{
		get
		{
			// An unpurchased character shows the larger of its default level and the zone number
			// capped at 6; e.g. DefaultLevel 2 in zone 8 gives max(2, min(6, 8)) = 6.
			return IsPurchased ? PlayerProfile.GetCharacterLevel(Name) : Mathf.Max(DefaultLevel, Mathf.Min(6, ZoneManager.CurrentZoneNumber));
		}
	}	
	
	[XmlIgnore]
	public CharacterAttribute CurrentAttributes
	{
		get
		{
			// AllAttributes is zero-based while levels start at 1, so level 1 reads element 0.
			return CharacterAttributeManager.AllAttributes[CurrentLevel - 1];
		}
	}	
	
	[XmlIgnore]
	public CharacterAttribute UpgradeAttributes
	{
		get
		{
			return IsUpgradeable ? CharacterAttributeManager.AllAttributes[UpgradeToLevel - 1] : null;
		}
	}

	[XmlIgnore]
	public int Coins
	{
		get
		{
			// Once the zone number passes the default level, the price is the cheapest
			// DefaultCoins among characters of the capped zone level.
			return ZoneManager.CurrentZoneNumber > DefaultLevel ? CharacterManager.GetCharacterUpgradeCost(Mathf.Min(6, ZoneManager.CurrentZoneNumber)) : DefaultCoins;
		}
	}

	public int Gems
	{
		get
		{
			int gems = 0;
			if (IsOnlyGemPurchase)
			{
				// Sums the coin price of one character per level, from just above the highest
				// owned level up to DefaultLevel, then converts the total to gems; e.g. highest
				// owned 1 and DefaultLevel 3 adds the prices for levels 2 and 3.
				int level = (null != CharacterManager.PurchasedCharacters && CharacterManager.PurchasedCharacters.Count > 0 ? CharacterManager.HighestCharacterLevelOwned : 0) + 1;
				int coins = 0;
				while(level <= DefaultLevel)
				{
					coins += Util.FirstOrDefault(CharacterManager.AllCharacters, c => c.DefaultLevel == level).Coins;
					level++;
				}
				
				gems = MonetaryExchange.Convert("Coin", "Gems", coins);
			}

			return gems;
		}
	}	
	
	[XmlIgnore]
	public int UpgradeCoins
	{
		get
		{
			return IsUpgradeable ? CharacterManager.GetCharacterUpgradeCost(UpgradeToLevel) : 0;
		}
	}

	[XmlIgnore]
	public bool IsPurchased
	{
		get
		{
			return PlayerProfile.IsCharacterPurchased(Name);
		}
	}
	
	[XmlIgnore]
	public bool IsUpgradeable
	{
		get
		{
			// Level 6 is the top level, so a character already there is never upgradeable.
			return IsPurchased && ZoneManager.CurrentZoneNumber > CurrentLevel && CurrentLevel != 6;				
		}
	}	
	
	[XmlIgnore]
	public int UpgradeToLevel
	{
		get
		{
			return IsUpgradeable ? Mathf.Min(6, ZoneManager.CurrentZoneNumber) : 0;
		}
	}
	
	[XmlIgnore]
	public bool IsOnlyGemPurchase
	{
		get
		{			
			return DefaultLevel > ZoneManager.CurrentZoneNumber;
		}
	}
    
}

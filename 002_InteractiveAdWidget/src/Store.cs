/*
 * Static store logic: a StoreItem catalogue deserialized from the "Store" resource, real-money
 * purchases passed to the in-app purchase manager, and character purchases and upgrades paid from
 * PlayerProfile coin or gem balances. A character purchase deducts the price first, then adds the
 * character to the inventory, refunding the price if that fails. Successful spends are recorded
 * through AppEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Store
{
	private static List<StoreItem> _Items = null;

	static Store()
	{
		Load();
	}

	public static List<StoreItem> Items
	{
		get
		{
			// Reloads on access if the static constructor left the list null.
			if (_Items == null)
				Load();
			return _Items;
		}
	}

	public static int GemsPurchaseCancelCount
	{
		get { return LocalStorage.Instance.GetIntOrDefault("gems_purchase_cancel"); }
		set { LocalStorage.Instance.SetInt("gems_purchase_cancel", value); }
	}

	public static void Purchase(StoreItem item, Action<PurchaseStatus> callback)
	{
		InAppPurchaseManager.Instance.PurchaseProduct(item.ProductId, callback);
	}

	public static bool UpgradeCharacter(Character character)
	{
		bool upgradeSuccess = false;
		// The upgrade needs an owned, upgradeable character and coins at least equal to the cost;
		// an exact balance is enough.
		if (character.IsPurchased && character.IsUpgradeable)
		{
			Util.Log("[Store] UpgradeCharacter : IsPurchased & Upgradable");
			int upgradeCost = character.UpgradeCoins;
			if (PlayerProfile.Coins >= upgradeCost)
			{
				Util.Log("[Store] UpgradeCharacter : Coins available - " + upgradeCost);
				PlayerProfile.Coins -= upgradeCost;
				PlayerProfile.UpgradeCharacterLevel(character.Name, character.UpgradeToLevel);
				upgradeSuccess = true;
				AppEvent.SaveEvent("Coin", upgradeCost, "Character", 0, Util.CurrentUTCTimestamp,
					string.Format("{0}:{1}", character.Name, character.CurrentLevel));
			}
		}

		return upgradeSuccess;
	}

	public static bool Purchase(Character character)
	{
		bool purchaseSuccess = false;
		// Gem-only characters are checked against gems alone, and all others against coins alone.
		bool canAfford = character.IsOnlyGemPurchase ? PlayerProfile.CurrentGems >= character.Gems : PlayerProfile.Coins >= character.Coins;
		bool purchaseUsingGems = false;
		int purchaseAmount = 0;
		if (canAfford)
		{
			purchaseUsingGems = character.IsOnlyGemPurchase;
			if (purchaseUsingGems)
			{
				purchaseAmount = character.Gems;
				PlayerProfile.CurrentGems -= character.Gems;
			}
			else
			{
				purchaseAmount = character.Coins;
				PlayerProfile.Coins -= character.Coins;
			}

			// The spend event below is saved only when AddCharacterToInventory reports success;
			// otherwise (the character is already owned) the price is given back.
			purchaseSuccess = PlayerProfile.AddCharacterToInventory(character);
			if (purchaseSuccess)
			{
				AppEvent.SaveEvent(purchaseUsingGems ? "Gems" : "Coin", purchaseAmount, "Character", 0, Util.CurrentUTCTimestamp,
					string.Format("{0}:{1}", character.Name, character.CurrentLevel));
			}
			else if (purchaseUsingGems)
			{
				PlayerProfile.CurrentGems += purchaseAmount;
			}
			else
			{
				PlayerProfile.Coins += purchaseAmount;
			}
		}

		//Fire Gems consumed event(including unlock keys).
		if (purchaseUsingGems)
		{
			// Fires for any affordable gem-only attempt, including one whose price was refunded.
			string eventName = "GemsUseNow";
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());//determine the screen from where purhcase occurs
			eventParams.Add("ET", "Gems");//event type of consumption either "GEMS" or "LIVES"
			eventParams.Add("EN", purchaseAmount.ToString());//number of event consumption for either GEMS or LIVES
			GameEvents.LogEvent(eventName, eventParams);
		}

		return purchaseSuccess;
	}

	private static void Load()
	{
		if (_Items == null)
			_Items = Util.DeSerializeFromResource<List<StoreItem>>("Store");
	}

	public static StoreItem GetStoreItemByIdentifier ( string identifier )
	{
		// Returns null when no item has that ProductId.
		return Items.FirstOrDefault( i => i.ProductId == identifier );
	}
}

/// <summary>
/// String constants naming the store item kinds.
/// </summary>
public class StoreItemType
{
	public const string Consumable = "Consumable";
	public const string OneTime = "OneTime";
}

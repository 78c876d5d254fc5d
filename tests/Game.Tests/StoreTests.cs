/*
 * Tests the character and gem stores in two ways. Some run the example process with a save built
 * by Player, drive it with a command script and match the printed screens, then reread the save
 * through Run.Saved. Others call CharacterManager, MonetaryExchange and Store directly against the
 * in-process LocalStorage. Player writes the zone, the owned "name|level" entries joined by
 * commas, the coins, the gems and the current character, then saves. ToCharacters is a command
 * prefix that goes from the main menu to the store and then to the characters grid.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The stores, run through the example from the main menu as a user runs them, and the rules of
/// characters, prices and currencies they rest on.
/// </summary>
public class StoreTests
{
	/// <summary>
	/// Each "wait 1" lets the next scene load before the next tap.
	/// </summary>
	const string ToCharacters = "tap m_StoreButton;wait 1;tap m_CharactersButton;wait 1;";

	// A returning player in the zone with the coins and gems, owning the characters ("name|level"),
	// the first of them current.
	static string Player(int zone, int coins, int gems, params string[] owned)
	{
		string data = Run.ReturningPlayer();
		// Points the in-process storage at the new data folder, so the writes below go into that
		// player's save.
		LocalStorage storage = Run.Saved(data);
		storage.SetInt("current_zone", zone);
		storage.SetString("characters_owned", string.Join(",", owned));
		PlayerProfile.Coins = coins;
		PlayerProfile.CurrentGems = gems;
		// The current character is the name before "|" in the first entry, or empty when nothing
		// is owned.
		PlayerProfile.CurrentCharacterName = owned.Length > 0 ? owned[0].Split('|')[0] : string.Empty;
		PlayerProfile.Save();
		return data;
	}

	[Fact]
	public void StoreFrontButtonsAndTheMapIconGoWhereTheySay()
	{
		string output = Run.Example(Player(1, 1000, 20), ToCharacters + "show;tap m_BackButton;wait 1;show;"
			+ "tap m_ResourcesButton;wait 1;show;tap m_BackButton;wait 1;tap m_BackButton;wait 1;show;"
			+ ToCharacters + "tap m_AddButton;wait 1;show");
		// "(?s)" lets "." cross line breaks, so the pattern checks the screens appeared in this
		// order.
		Assert.Matches("(?s)scene: StoreMyCharactersScene.*scene: StoreFrontScene.*scene: StoreInAppItemsScene.*scene: MainMenu.*scene: ZoneSelectionScene", output);
	}

	[Fact]
	public void CardsShowLevelAndStateAndTheDetailsShowPriceStarsAndAttributes()
	{
		string output = Run.Example(Player(2, 1000, 20, "Santa|1", "Pirate|2"), ToCharacters + "show;tap MyCharacter(Clone)#5;wait 1;show");
		// Stripping "\r" lets the "\n" after each status label match on either line-ending style.
		// Santa has the selected sticker as the current character even though Pirate is listed
		// first.
		Assert.Matches("(?s)m_AvatarName: Pirate.*m_Level: Level_2.*m_StatusLabel: Select\n"
			+ ".*m_AvatarName: Santa.*m_Level: Level_1.*m_BuySticker: tag_selected.*m_StatusLabel: Upgrade"
			+ ".*m_AvatarName: Early Charlie.*m_Level: Level_2.*m_BuySticker: tag_new.*m_StatusLabel: Unlock"
			+ ".*m_AvatarName: Viking.*m_Level: Level_3.*m_BuySticker: tag_lock.*m_StatusLabel: Unlock", output.Replace("\r", ""));
		string details = Run.LastScreen(output);
		Assert.Contains("CharacterDetails/m_LevelTag: Level_3", details);
		Assert.Contains("CharacterDetails/m_CharacterLevels2: Orange_star", details);
		Assert.Contains("CharacterDetails/m_CharacterLevels3: Gray_star", details);
		Assert.Contains("CharacterDetails/Speed/m_ProgressBarList3: bar_fill_green", details);
		Assert.Contains("CharacterDetails/Speed/m_ProgressBarList4: bar_fill_grey", details);
		Assert.Contains("CharacterDetails/m_CurrencyIcon: gem", details);
		Assert.Contains("CharacterDetails/m_PriceButton/Label: 300", details);
	}

	[Fact]
	public void TooFewCoinsBuysTheMissingCoinsWithGemsThenTheCharacterIsOwnedAndCurrent()
	{
		string data = Player(1, 100, 100);
		string output = Run.Example(data, ToCharacters + "tap MyCharacter(Clone)#1;wait 1;tap m_PriceButton;show;tap m_OkButton;wait 1;show");
		// With 100 coins against a 500 price, the missing 400 coins cost 40 gems at 10 coins per
		// gem, which leaves 0 coins and 100 - 40 = 60 gems.
		Assert.Contains("m_Popup/m_Message: You need more coins.\\n\\nBuy 400 coins for 40 gems?", output);
		Assert.Contains("HudBar/m_PlayerAvatar: Santa", Run.LastScreen(output));
		LocalStorage saved = Run.Saved(data);
		Assert.Equal(0, saved.GetInt("coins"));
		Assert.Equal(60, saved.GetInt("current_gems"));
		Assert.Equal("Santa|1", saved.GetString("characters_owned"));
		Assert.Equal("Santa", saved.GetString("current_character"));
	}

	[Fact]
	public void AGemOnlyCharacterTakesGemsAndTooFewGemsOpenTheGemStore()
	{
		string data = Player(1, 4321, 300, "Santa|1");
		string output = Run.Example(data, ToCharacters + "tap MyCharacter(Clone)#4;wait 1;tap m_PriceButton;show;tap m_OkButton;wait 1");
		// The gem-only character costs 150 gems: 300 - 150 leaves 150 gems, and the coins are
		// untouched.
		Assert.Contains("m_Popup/m_OkButton/m_ButtonText: 150", output);
		LocalStorage saved = Run.Saved(data);
		Assert.Equal(150, saved.GetInt("current_gems"));
		Assert.Equal(4321, saved.GetInt("coins"));
		Assert.Equal("Santa|1,Robot|2", saved.GetString("characters_owned"));
		Assert.Equal("Robot", saved.GetString("current_character"));
		output = Run.Example(Player(1, 4321, 20, "Santa|1"), ToCharacters + "tap MyCharacter(Clone)#4;wait 1;tap m_PriceButton;show;tap m_OkButton;wait 1;show");
		// With 20 gems against a 150 price, 130 more gems are needed.
		Assert.Contains("m_Popup/m_Message: Out of gems.\\n\\nYou need to purchase 130 more gems.", output);
		Assert.Contains("scene: StoreInAppItemsScene", Run.LastScreen(output));
	}

	[Fact]
	public void UpgradeTakesItsCostUpToTheZoneLevelAndSelectMakesTheCharacterCurrent()
	{
		string data = Player(2, 4321, 20, "Santa|1", "Pirate|2");
		string output = Run.Example(data, ToCharacters + "tap MyCharacter(Clone)#2;tap m_PriceButton;wait 2;show;"
			+ "tap m_BackButton;tap MyCharacter(Clone)#1;wait 1;tap m_SelectButton;wait 1;show");
		Assert.Contains("CharacterDetails/m_LevelTag: Level_2", output);
		Assert.Contains("CharacterDetails/m_UpgradeMessage: I am ready to race!", output);
		Assert.DoesNotContain("[Exception]", output);
		string grid = Run.LastScreen(output);
		Assert.Contains("HudBar/m_PlayerAvatar: Pirate", grid);
		Assert.Matches("(?s)m_AvatarName: Pirate.*m_StatusLabel: Selected\n.*m_AvatarName: Santa.*m_Level: Level_2.*m_StatusLabel: Select\n", grid.Replace("\r", ""));
		LocalStorage saved = Run.Saved(data);
		// 4321 - 1500 = 2821; the level 2 upgrade cost takes Santa from 1 to 2, the level of zone
		// 2.
		Assert.Equal(2821, saved.GetInt("coins"));
		Assert.Equal("Santa|2,Pirate|2", saved.GetString("characters_owned"));
		Assert.Equal("Pirate", saved.GetString("current_character"));
	}

	[Fact]
	public void GemStoreListsThePacksAndAnUnpaidPurchaseSaysSoAndCountsTheCancel()
	{
		string data = Player(1, 1000, 20);
		string output = Run.Example(data, "tap m_StoreButton;wait 1;tap m_ResourcesButton;wait 1;show;tap gems_120;frames 2;show");
		Assert.Contains("m_ItemsGrid/gems_50/m_PriceLabel: $0.99", output);
		Assert.Contains("m_ItemsGrid/gems_300/m_QuantityLabel: 300", output);
		Assert.Contains("m_Popup/m_Message: We cannot connect to the Store at the moment.", Run.LastScreen(output));
		Assert.DoesNotContain("[Exception]", output);
		LocalStorage saved = Run.Saved(data);
		// An unpaid purchase leaves the gems as they were and adds one to the cancel counter.
		Assert.Equal(20, saved.GetInt("current_gems"));
		Assert.Equal(1, saved.GetInt("gems_purchase_cancel"));
	}

	[Fact]
	public void OwnedListAndHighestLevelFollowTheProfile()
	{
		Player(1, 1000, 20);
		// With nothing owned, the list is empty and the highest level is 0.
		Assert.Empty(CharacterManager.PurchasedCharacters);
		Assert.Equal(0, CharacterManager.HighestCharacterLevelOwned);
		LocalStorage.Instance.SetString("characters_owned", "Robot|2,Santa|1");
		List<string> owned = CharacterManager.PurchasedCharacters.ConvertAll(c => c.Name);
		// Sorting first means the check does not depend on the order of the saved entries.
		owned.Sort();
		Assert.Equal(new[] { "Robot", "Santa" }, owned.ToArray());
		Assert.Equal(2, CharacterManager.HighestCharacterLevelOwned);
	}

	[Fact]
	public void UpgradesAndPricesFollowTheCheapestCharacterOfALevelAndTheZone()
	{
		Player(1, 1000, 20);
		// Upgrading to levels 1, 2 and 3 costs 500, 1500 and 3000 coins.
		Assert.Equal(500, CharacterManager.GetCharacterUpgradeCost(1));
		Assert.Equal(1500, CharacterManager.GetCharacterUpgradeCost(2));
		Assert.Equal(3000, CharacterManager.GetCharacterUpgradeCost(3));
		Character viking = CharacterManager.GetCharacterByName("Viking");
		Assert.True(viking.IsOnlyGemPurchase);
		Assert.Equal(500, viking.Gems);
		// Owning Santa drops Viking's gem price from 500 to 450, and in zone 1 a level 1 Santa has
		// no upgrade to buy.
		LocalStorage.Instance.SetString("characters_owned", "Santa|1");
		Character santa = CharacterManager.GetCharacterByName("Santa");
		Assert.False(santa.IsUpgradeable);
		Assert.Equal(0, santa.UpgradeCoins);
		Assert.Equal(450, viking.Gems);
		// Moving to zone 3 lets Santa upgrade to level 3 for 3000 and makes Viking a coin purchase
		// at that same price.
		LocalStorage.Instance.SetInt("current_zone", 3);
		Assert.Equal(3, santa.UpgradeToLevel);
		Assert.Equal(3000, santa.UpgradeCoins);
		Assert.False(viking.IsOnlyGemPurchase);
		Assert.Equal(3000, viking.Coins);
		Assert.Equal(3000, CharacterManager.GetCharacterByName("Pirate").Coins);
	}

	[Fact]
	public void CoinsCostGemsAtTheRateRoundedUpAndBuyingNeedsTheGems()
	{
		Player(1, 1000, 40);
		// 401 coins at 10 per gem is 40.1 gems, rounded up to 41, while 3 gems give 30 coins.
		Assert.Equal(41, MonetaryExchange.Convert("Coin", "Gems", 401));
		Assert.Equal(30, MonetaryExchange.Convert("Gems", "Coin", 3));
		// Buying 401 coins needs 41 gems but only 40 are held, so it fails and both balances stay
		// the same; 400 coins take exactly 40 gems.
		Assert.False(MonetaryExchange.Buy("Coin", 401));
		Assert.Equal(40, PlayerProfile.CurrentGems);
		Assert.Equal(1000, PlayerProfile.Coins);
		Assert.True(MonetaryExchange.Buy("Coin", 400));
		Assert.Equal(0, PlayerProfile.CurrentGems);
		Assert.Equal(1400, PlayerProfile.Coins);
	}

	[Fact]
	public void PurchasesShortOfMoneyLeaveTheBalanceAndAPaidOneSavesItsEvent()
	{
		Player(2, 499, 20, "Pirate|1");
		// Brings the database schema up to date, so the events table queried below exists.
		Database.MigrateSchemaToLatest();
		Character santa = CharacterManager.GetCharacterByName("Santa");
		Character pirate = CharacterManager.GetCharacterByName("Pirate");
		LocalStorage.Instance.SetInt("current_zone", 1);
		// 499 coins fall short of Santa's 500 in zone 1 and of Pirate's 1500 upgrade in zone 2, so
		// nothing changes.
		Assert.False(Store.Purchase(santa));
		LocalStorage.Instance.SetInt("current_zone", 2);
		Assert.False(Store.UpgradeCharacter(pirate));
		Assert.Equal(499, PlayerProfile.Coins);
		Assert.Equal("Pirate|1", PlayerProfile.CharactersOwnedTuple[0].ToString());
		Assert.Single(PlayerProfile.CharactersOwnedTuple);
		PlayerProfile.Coins = 1600;
		// 1600 - 1500 = 100, and the upgrade is recorded as an AppEvent row.
		Assert.True(Store.UpgradeCharacter(pirate));
		Assert.Equal(100, PlayerProfile.Coins);
		Assert.Equal("Coin:1500:Character:0:Pirate:2", Database.ExecuteScalar("SELECT event_data FROM events WHERE event_type = 'AppEvent'"));
		PlayerProfile.Coins = 5000;
		// Pirate is already owned, so buying it fails even with 5000 coins and takes nothing.
		Assert.False(Store.Purchase(pirate));
		Assert.Equal(5000, PlayerProfile.Coins);
	}
}

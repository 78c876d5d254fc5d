using System;
using System.Collections.Generic;

/// <summary>
/// Converts amounts between the game's currencies; a gem is worth ten coins, and a conversion rounds up.
/// Coins can be bought with gems.
/// </summary>
public class MonetaryExchange
{
	static readonly Dictionary<string, int> s_ValueInCoins = new Dictionary<string, int>
	{
		{ "Coin", 1 },
		{ "Gems", 10 }
	};

	public static int Convert(string fromCurrency, string toCurrency, int amount)
	{
		int coins = amount * s_ValueInCoins[fromCurrency];
		return (int)Math.Ceiling(coins / (double)s_ValueInCoins[toCurrency]);
	}

	// Buys the amount of coins with gems at the exchange rate; false, and nothing spent, when the gems
	// fall short.
	public static bool Buy(string currency, int amount)
	{
		int gems = Convert(currency, "Gems", amount);
		if (currency != "Coin" || gems > PlayerProfile.CurrentGems)
			return false;
		PlayerProfile.CurrentGems -= gems;
		PlayerProfile.Coins += amount;
		return true;
	}
}

/// <summary>
/// Four currency names as string constants, each equal to its own name.
/// </summary>
public class CurrencyType
{
    public const string Gems = "Gems";
    public const string Trophy = "Trophy";
    public const string Coin = "Coin";
    public const string Time = "Time";
}

/// <summary>
/// Game-wide values: the scrolling speed of the ad mini game, its speed once the run is over, and which
/// cross-promotion ad was shown last.
/// </summary>
public class Constants
{
	public enum AdType
	{
		HatchAd,
		RaceAd
	}

	public const float DEFAULT_GAME_SPEED = 5.0f;
	public const float GAME_OVER_GAME_SPEED = 0.0f;

	public static AdType adType;
}

/// <summary>
/// The player's settings and the game's flags, kept in LocalStorage.
/// </summary>
public class Settings
{
	public static bool IsBackgroundMusicOn
	{
		get { return LocalStorage.Instance.GetBool("is_background_music_on"); }
		set { LocalStorage.Instance.SetBool("is_background_music_on", value); }
	}

	public static bool IsSoundFxOn
	{
		get { return LocalStorage.Instance.GetBool("is_sound_fx_on"); }
		set { LocalStorage.Instance.SetBool("is_sound_fx_on", value); }
	}

	// Set when the player taps install on a cross-promotion ad, until the app is found installed.
	public static bool IsTappedOnInstallButtonOfDVall
	{
		get { return LocalStorage.Instance.GetBool("is_tapped_on_install_button_of_dvall"); }
		set { LocalStorage.Instance.SetBool("is_tapped_on_install_button_of_dvall", value); }
	}

	public static bool IsTappedOnInstallButtonOfNJDash
	{
		get { return LocalStorage.Instance.GetBool("is_tapped_on_install_button_of_njdash"); }
		set { LocalStorage.Instance.SetBool("is_tapped_on_install_button_of_njdash", value); }
	}

	// What the game server said at start (GameManager stores it).
	public static bool IsDetailedStatsEnabled
	{
		get { return LocalStorage.Instance.GetBool("detailed_stats"); }
	}

	// Ads are on; nothing in the game turns them off. A race sets IsShowAd, and the map shows the ad.
	public static bool IsAdEnabled = true;
	public static bool IsShowAd;

	// The game server's clock (a Unix timestamp) as GameManager last fetched it; -1 until then.
	public static int ServerTimestamp = -1;

	public static System.DateTime ServerDateTime
	{
		get { return Util.FromUnixTimestamp(ServerTimestamp); }
	}

	// The map asks for a rating every RateUsFrequency races until the player has rated the game.
	public static bool IsRated;
	public static int RateUsFrequency = 5;
	public static string AdProvider = "DFP";

	// Seconds left to look for a cross-promoted app after its install button was tapped.
	public static float fTappedOnInstallButtonTimerOfDVall;
	public static float fTappedOnInstallButtonTimerOfNJDash;

	// The ad mini game's run: kept for one showing of the ad, not saved.
	public static bool isHideSkipButtonOnLostAni;
	public static bool isCharacterChallengeVisible;
	public static int RaceCount;
	public static int NinjaCoverDistance;
	public static int NinjaCollectCoines;
	public static int ChallengeCoverDistance;
	public static int RewardValueForCoverDistance;
	public static int ChallengeBonusRun;
	public static int RewardValueForBonusRun;
}

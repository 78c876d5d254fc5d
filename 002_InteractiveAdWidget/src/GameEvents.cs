/*
 * Builds analytics events from a name plus key/value parameters and sends them to Flurry as one
 * packed parameter. Events and Parameters hold the string constants for event names and short
 * parameter keys. EventParameters maps an event name, or an unformatted format string, to the keys
 * that must accompany it. Each LogEvent overload looks up that list and fills any key the caller
 * left out through GetParameterValue, which reads current player, character, store and device
 * state. It then hands the dictionary to ProviderLogEvent, which flattens it into a single
 * "key:value;..." string under the key PP before calling FlurrySessionManager.instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GameEvents
{
	/// <summary>
	/// Event-name strings are sent as they are, except those containing {0} or {1}. Those are
	/// format strings filled by the LogEvent overloads that take format arguments, and
	/// EventParameters keys them by their unformatted text. Only names with an EventParameters
	/// entry get values filled in automatically; all others carry only what the caller puts in the
	/// dictionary.
	/// </summary>
	public class Events
	{
		public const string AppFirstStart = "App-FirstStart";
		
		/// <summary>
		/// Of the race-pause events, only the Home, Replay and Resume taps have EventParameters
		/// entries. The plain pause tap and the two win-screen taps are sent with caller-supplied
		/// parameters only.
		/// </summary>
		public const string RacePauseButtonTap="Race-Pause-Tap";
		public const string RacePauseHomeButtonTap="Race-Pause-Home-Tap";
		public const string RacePauseReplayButtonTap="Race-Pause-Replay-Tap";
		public const string RacePauseResumeButtonTap="Race-Pause-Resume-Tap";
		public const string WinScreenReplayTap="WinScreenReplayTap";

		public const string WinScreenNextTap="WinScreenNextTap";
		
		public const string HomeStart = "Home-Start";
		public const string HomeFriends = "Home-Friends";
		public const string HomeShop = "Home-Shop";
		public const string HomeSettings = "Home-Settings";
		public const string HomeAchievement = "Home-Achievement";
		
		public const string ZoneFriends = "Zone-Friends";
		
		public const string EmailShareOnTap = "Email-Share-Tap";
		public const string FacebookShareOnTap="Fb-Share-Tap";
		
		public const string SoundOn = "Set-SoundOn";
		public const string SoundOff = "Set-SoundOff";
		public const string SoundFxOn = "Set-SoundFxOn";
		public const string SoundFxOff = "Set-SoundFxOff";
		
		public const string ResetProgress = "Set-ResetProgress";
		public const string EmailSupport = "Set-EmailSupport";

		

		public const string MapPlayerTap = "Map-PlayerTap";
		
		/// <summary>
		/// As with the other Format constants, {0} is replaced by the single format argument, so
		/// passing "3" yields "Map-Z3-Leaderboard-Tap". This one has no EventParameters entry,
		/// while the FBLogin, AutoUnlock and FinishNow formats below do.
		/// </summary>
		public const string MapLeaderboardTapFormat = "Map-Z{0}-Leaderboard-Tap";
		
		public const string MapFBLoginTapFormat="Map-Z{0}-FBLogin-Tap";
		public const string MapAutoUnlockFormat="Map-Z{0}-AutoUnlock";
		public const string MapFinishNowTapFormat="Map-Z{0}-FinishNow-Tap";
		public const string MapFinishNowUsingGemsFormat="Map-Z{0}-FinishNow-Gems";
		
		/// <summary>
		/// Has two placeholders, so it must be logged through the four-argument LogEvent overload.
		/// It has no EventParameters entry, so nothing is filled in for it automatically.
		/// </summary>
		public const string ZoneLevelGameCompletedFormat = "Z{0}-L{1}-GameCompleted";
		
		
		public const string CharUpgradeContine = "CharUpgrade-Continue";
		public const string CharUpgradeUpgrade = "CharUpgrade-Upgrade";
		public const string CharUGPopupShown="Char UG PopupShown";
		public const string CharUGSidebarTap="CharUGSidebarTap";
		
		/// <summary>
		/// Only OfferInviteSuccess and OfferLoginSuccess are registered in EventParameters. The
		/// button taps and OfferInviteFail carry only caller-supplied parameters.
		/// </summary>
		public const string OfferButtonTap = "Offer-Button-Tap";
		public const string OfferInviteButtonTap = "Offer-Invite-Button-Tap";
		public const string OfferFacebookButtonTap = "Offer-FB-Button-Tap";
		public const string OfferInviteSuccess = "Offer-Invite-Success";
		public const string OfferLoginSuccess = "Offer-Login-Success";
		public const string OfferInviteFail = "Offer-Invite-Fail";
		//Rate us events
		public const string RateusPopupShown="Rateus-Popup-Shown";
		public const string RateusPopupClosed="Rateus-Popup-Closed";
		public const string RateusButtonTap = "Rateus-Button-Tap";
		
		public const string MagnifyButtonTap="Magnify-Button-Tap";
		
		
		public const string HelpButtonTap="Help-Button-Tap";
		
		
		
		//Energy related events
		public const string MapEnergyRefillShown="Map-Energy-Refill-Shown";
		/// <summary>
		/// In the energy and gift group, only GiftPSAccept, GiftPSSend and EnergyLost have
		/// EventParameters entries; the refill shown, ask and cancel events do not. EnergyLost
		/// lists VIA_Custom, which GetParameterValue cannot fill.
		/// </summary>
		public const string MapEnergyRefillAskFriendsTap="Map-Energy-Refill-AskFriendsTap";
		public const string MapEnergyRefillAskFriendsSuccess="Map-Energy-Refill-AskFriends-Success";
		public const string MapEnergyRefillAskFriendsCancel="Map-Energy-Refill-AskFriends-Cancel";
		public const string GiftPSAccept="Gift-PS-Accept";
		public const string GiftPSSend="Gift-PS-Send";
		public const string EnergyLost="Energy-Lost";
		
		//Login events
		
		public const string FBLogin="Set-FBLogin";
		/// <summary>
		/// These two entries list VIA_Custom and FacebookCancellationCount. The count is filled
		/// from FacebookSDK, but VIA_Custom must come from the caller or it is sent empty.
		/// </summary>
		public const string FBLoginConnect = "FBLogin-Connect";
		public const string FBLoginCancel = "FBLogin-Cancel";
		
		//Share events
		public const string FBShare="FBShare";
		public const string EmailShare="EmailShare";
		
		//Store events
		
		public const string ShopStoreShown = "Shop-aStoreShown";
		public const string ShopAvatarStoreShown = "Shop-a1AvatarStoreShown";
		public const string ShopGemsStoreShown = "Shop-a2aGemsStoreShown";
		public const string ShopLevelTap = "Shop-b1-Level-Tap";
		/// <summary>
		/// The character and gems _Format constants each take one argument. All seven are
		/// registered under their unformatted text, so they must be logged through a format-taking
		/// overload for the lookup to match.
		/// </summary>
		public const string ShopCharacterTap_Format = "Shop-b2-{0}-aTap";
		public const string ShopCharacterPurchase_Format = "Shop-b2-{0}-bPurchase";
		public const string ShopGemsTap_Format = "Shop-c1{0}-aTap";
		public const string ShopGemsOk_Format = "Shop-c1{0}-bOK";
		public const string ShopGemsCancel_Format = "Shop-c1{0}-cCancel";
		public const string ShopGemsSuccess_Format = "Shop-c1{0}-dSuccess";
		public const string ShopGemsFailure_Format = "Shop-c1{0}-eFailure";
		
		public const string AvatarInitialSelect = "Avatar-InitialSelect";
		
		public const string AvatarUpgradeTap = "Avatar-Upgrade-Tap";
		public const string AvatarUpgradeSuccess = "Avatar-Upgrade-Success";
		public const string AvatarChange = "Avatar-Change";

		public const string InsufficientCoinsTap = "Store-InsufficientCoins-Tap";
		public const string InsufficientCoinsBuy = "Store-InsufficientCoins-Buy";
		
		public const string InsufficientGemsTap = "Store-InsufficientGems-Tap";
		public const string InsufficientGemsBuy = "Store-InsufficientGems-Buy";
		
		public const string GemsUseNow = "GemsUseNow";
		
		/// <summary>
		/// The three ad events list only AdId. GetParameterValue has no case for AdId, so the
		/// caller must add it or it is sent with an empty value.
		/// </summary>
		public const string AdShown = "Ad-Shown";
		public const string AdClicked = "Ad-Clicked";
		public const string AdClosed = "Ad-Closed";
		
		public const string TutorialFBShown = "Tutorial-FB-Shown";
		public const string TutorialFBTap = "Tutorial-FB-Tap";
		public const string TutorialFBConnected = "Tutorial-FB-Connected";
		public const string TutorialLaterTap = "Tutorial-Later-Tap";
		
		public const string MultiplayerButtonTapped ="Multiplayer-Button-Tapped";
		public const string MultiplayerCreateGameTapped="Multiplayer-CreateGame-Tapped";
		public const string MultiplayerJoinGameTapped="Multiplayer-JoinGame-Tapped";
		public const string MultiplayerCreateGameSuccess="Multiplayer-CreateGame-Success";
		public const string MultiplayerJoinGameSuccess="Multiplayer-JoinGame-Success";
		
		
		
		/// <summary>
		/// Also a one-placeholder format string, although its name does not end in Format. Neither
		/// this nor the Disconnected name below has an EventParameters entry.
		/// </summary>
		public const string ZoneLevelGameCompletedServer = "Z0-L{0}-GameCompleted";
		public const string ZoneLevelGameDisconnected = "Z0-L{0}-GameDisconnected";
		
		public const string DailyReward="Daily-Reward-Tapped";
		
		/// <summary>
		/// A separate constant from MagnifyButtonTap that sends a different string. Neither is
		/// registered in EventParameters.
		/// </summary>
		public const string MagnifyBtnTap = "MagnifyBtnTap";
		
		public const string StoreMapClicked = "Store-MapClicked";
		
		//****************** Interactive AD Events Start ***************************************
		//**************************************************************************************
		
		public const string InteractiveAd_ImpressionAfterRace	= "InteractiveAd_ImpressionAfterRace";
		/// <summary>
		/// Ten of the interactive-ad names are registered with the list from
		/// InteractiveAdParameters. Played_Skip, Played_Retry, Played_Next, NinjumpInstall,
		/// InstallPop_Shown and InstallClose_Tapped are not registered, so only caller-supplied
		/// parameters are sent for them.
		/// </summary>
		public const string InteractiveAd_ImpressionTappedFreeCharacter = "InteractiveAd_ImpressionTappedFreeCharacter";
		public const string InteractiveAd_ClosedAfterChallenges	= "InteractiveAd_ClosedAfterChallenges";
		
		public const string InteractiveAd_ClosedBeforeChallenges = "InteractiveAd_ClosedBeforeChallenges";		
		public const string InteractiveAd_AfterTryTapped_Claim	= "InteractiveAd_AfterTryTapped_Claim";
		public const string InteractiveAd_AfterTryTapped_Close = "InteractiveAd_AfterTryTapped_Close";
		public const string InteractiveAd_TappedTry = "InteractiveAd_TappedTry";
		
		
		public const string InteractiveAd_InstallTapped	= "InteractiveAd_InstallTapped";
		public const string InteractiveAd_ChallengesSuccess	= "InteractiveAd_ChallengesSuccess";
		public const string InteractiveAd_ChallengesFailure = "InteractiveAd_ChallengesFailure";
		public const string InteractiveAd_NinjumpInstall = "InteractiveAd_NinjumpInstall";
		
		public const string InteractiveAd_Played_Skip = "InteractiveAd_Played_Skip";
		public const string InteractiveAd_Played_Retry = "InteractiveAd_Played_Retry";
		public const string InteractiveAd_InstallPop_Shown = "InteractiveAd_InstallPop_Shown";
		public const string InteractiveAd_InstallClose_Tapped = "InteractiveAd_InstallClose_Tapped";
		
		public const string InteractiveAd_Played_Next = "InteractiveAd_Played_Next";

		//***************** Interactive AD Events End ****************************************
		//************************************************************************************
		
		//DragonValeHatch advert events
		public const string DVHatchAdShown = "DVHatchAdShown";
		/// <summary>
		/// Here the constant names and the strings they send differ, as with DValeHatchEggTap
		/// sending DVHatchAdPlay, so match reports by the string value. None of the hatch, race or
		/// dash advert events has an EventParameters entry.
		/// </summary>
		public const string DValeHatchEggTap = "DVHatchAdPlay";
		public const string DValeHatchEggNotNow = "DVHatchAdCancel";
		public const string DValeHatchTapEgg = "DVHatchAdTapEgg";
		public const string DValeHatchInstallShown = "DVHatchAdInstallShown";
		public const string DValeHatchInstallNow = "DVHatchAdInstallClick";
		public const string DValeHatchInstallNotNow = "DVHatchAdInstallNotNow";
	
		//DragonValeRace advert events
		public const string DValeRaceAdShown = "DVRaceAdShown";
		public const string DValeRaceNowTap = "DVRaceAdPlay";
		public const string DValeRaceNotNowTap = "DVRaceAdCancel";
		public const string DValeRaceTapDragon = "DVRaceAdTapDragon";
		public const string DValeRaceInstallShown = "DVRaceAdInstallShown";
		public const string DValeRaceInstallNow = "DVRaceInstallClick";
		public const string DvaleRaceInstallNotNow = "DVRaceAdInstallNotNow";
	
		//Dragon vale app install
		public const string DValeInstalled = "DVAppInstalled";
		
		//NinjumpDash advert events
		public const string NJDashAdShown = "NJDashAdShown";
		public const string NJDashNotNowTap = "NJDashNotNowTap";
		public const string NJDashShurikenWeaponTap = "NJDashShurikenWeaponTap";
		public const string NJDashPortalWeaponTap = "NJDashPortalWeaponTap";
		public const string NJDashRocketWeaponTap = "NJDashRocketWeaponTap";
		public const string NJDashInstallShown = "NJDashInstallShown";
		public const string NJDashInstallNow = "NJDashInstallNow";
		public const string NJDashInstallNotNow = "NJDashInstallNotNow";
		//ninjumpdash app install
		public const string NJDashInstalled = "NJDashInstalled";
	}
	
	
	/// <summary>
	/// Short keys used both in the parameter dictionary and inside the packed PP string.
	/// GetParameterValue resolves DeviceID, DeviceModel, DaysSinceInstall, the level, avatar, game,
	/// challenge, coin, trophy and gem counts, the three cancel counts, CurrentEnergyLevel,
	/// LifeRemaining and CharacterLevel_Custom. Every other key must be put in the dictionary by
	/// the caller, or it is sent empty whenever an event lists it.
	/// </summary>
	public class Parameters
		{
			public const string DeviceID = "DI";
			public const string DeviceModel = "DM";
			public const string DaysSinceInstall = "DS";
			public const string HighestPlayerLevelOwned = "PN";
			public const string CurrentAvatarSelected = "AS";
			public const string NumberOfGamesCompleted = "GN";
			public const string TotalChallengesCompleted = "XC";
			public const string AvatarPurchasedCount = "AT";
			public const string CoinsCount = "CC";
			public const string TrophiesCount = "TN";
			public const string GemsCount = "MN";
			public const string FacebookCancellationCount = "FBX";
			public const string AvatarPurchasedCancelCount = "AX";
			public const string GemsPurchaseCancelCount = "MX";
			public const string CurrentEnergyLevel = "GE";
			
			/// <summary>
			/// VIA_Custom is not resolved by GetParameterValue, yet many registered store, avatar,
			/// login and energy events list it, so callers of those events are expected to supply
			/// it.
			/// </summary>
			public const string VIA_Custom = "VIA";
			public const string LevelClicked_Custom = "LC";
			public const string AvatarUnlocked_Custom = "AU";
			public const string FirstAvatarSlected_Custom = "A1";
			
			public const string GiftAcceptCount = "FC";
			public const string GiftSentCount = "FS";

			/// <summary>
			/// The currency type and amount keys have no case in GetParameterValue. Events that
			/// list them, such as the FinishNow and InsufficientCoins events, need the caller to
			/// provide both.
			/// </summary>
			public const string CurrencyType_Custom = "ET";
			public const string CurrencyAmount_Custom = "EN";
			
			public const string Challenge_01_Completed = "x1";
			public const string Challenge_02_Completed = "x2";
			public const string Challenge_03_Completed = "x3";
			public const string PlayerDeaths = "PD";
			public const string LevelCompletedCount = "LN";
			public const string AdId = "AI";
			/// <summary>
			/// Unlike the other _Custom keys, this one is filled by GetParameterValue from the
			/// current character level.
			/// </summary>
			public const string CharacterLevel_Custom = "CL";
			public const string CurrentLevelSelected = "LS";
			/// <summary>
			/// Resolved from the same energy value as CurrentEnergyLevel.
			/// </summary>
			public const string LifeRemaining = "LR";
			public const string CompletedPosition_Custom = "CP";
			public const string Players = "PL";
			public const string MapSelected = "MP";
			public const string State = "ST";
			public const string Type = "TYPE";
			public const string OldAvatarSelected_Custom = "AO";
			public const string DayNumber = "DY";
			
			//Added to support Ad tracking for Dragon vale
			public const string DV_Position = "ENDPOS";
			public const string DragonSelected = "DRAGON";
			public const string EggSelected = "EGG";
			
			//Added to support Ad tracking for NinjaDash
			public const string NJAD_ThemeShown = "THEME";
	}


	/// <summary>
	/// Built once when the type initializes. The array of pairs is turned into a dictionary by
	/// ToDictionary, which throws on a repeated key. Adding a pair for an event already listed
	/// therefore makes type initialization fail, and every later use of GameEvents throws. Format
	/// events are keyed by their raw text because the format overloads look the name up before
	/// formatting it. Entries here only add missing keys, so an event with no entry is still
	/// logged.
	/// </summary>
	public static Dictionary<string,string[]> EventParameters=
	(new KeyValuePair<string,string[]>[]
	{
			new KeyValuePair<string, string[]>(Events.AppFirstStart, new string []{Parameters.DeviceID}),
			new KeyValuePair<string,string[]>(Events.FBLogin, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted}),
			new KeyValuePair<string,string[]>(Events.FBLoginConnect, new string[] {Parameters.VIA_Custom,Parameters.FacebookCancellationCount}),
			new KeyValuePair<string,string[]>(Events.FBLoginCancel, new string[] {Parameters.VIA_Custom,Parameters.FacebookCancellationCount}),
			
			new KeyValuePair<string, string[]>(Events.MapPlayerTap, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted}),
			
			new KeyValuePair<string,string[]>(Events.MapFBLoginTapFormat, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount}),
			
			new KeyValuePair<string,string[]>(Events.MapAutoUnlockFormat, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount}),
			
			new KeyValuePair<string,string[]>(Events.MapFinishNowTapFormat, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.CurrencyType_Custom,Parameters.CurrencyAmount_Custom}),
			
			new KeyValuePair<string,string[]>(Events.MapFinishNowUsingGemsFormat, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.CurrencyType_Custom,Parameters.CurrencyAmount_Custom}),
			
			new KeyValuePair<string,string[]>(Events.GiftPSAccept, new string[] {Parameters.GiftAcceptCount,Parameters.CurrentEnergyLevel,Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.GemsCount,Parameters.CoinsCount}),
			new KeyValuePair<string,string[]>(Events.GiftPSSend, new string[] {Parameters.GiftSentCount,Parameters.CurrentEnergyLevel,Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.GemsCount,Parameters.CoinsCount}),
			new KeyValuePair<string,string[]>(Events.CharUGPopupShown, new string[] {
				Parameters.CurrentAvatarSelected, 
				Parameters.AvatarPurchasedCount, 
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.CharUpgradeUpgrade, new string[] {
				Parameters.CurrentAvatarSelected, 
				Parameters.AvatarPurchasedCount,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.CharUpgradeContine, new string[] {
				Parameters.CurrentAvatarSelected, 
				Parameters.AvatarPurchasedCount,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.CharUGSidebarTap, new string[] {
				Parameters.CurrentAvatarSelected, 
				Parameters.AvatarPurchasedCount, 
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.DaysSinceInstall
			}),
			
			new KeyValuePair<string,string[]>(Events.ShopAvatarStoreShown, new string[] {Parameters.VIA_Custom}),
			new KeyValuePair<string,string[]>(Events.ShopGemsStoreShown, new string[] {Parameters.VIA_Custom}),
			new KeyValuePair<string,string[]>(Events.ShopLevelTap, new string[] {Parameters.LevelClicked_Custom}),
			//Character in store
			new KeyValuePair<string,string[]>(Events.ShopCharacterTap_Format, new string[] {
				Parameters.VIA_Custom, 
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.AvatarPurchasedCancelCount,
				Parameters.AvatarPurchasedCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.ShopCharacterPurchase_Format, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.AvatarPurchasedCancelCount,
				Parameters.AvatarPurchasedCount,
				Parameters.DaysSinceInstall
			}),
			//Gems in store
			new KeyValuePair<string,string[]>(Events.ShopGemsTap_Format, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.ShopGemsOk_Format, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.ShopGemsCancel_Format, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.ShopGemsSuccess_Format, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.DaysSinceInstall
			}),
			new KeyValuePair<string,string[]>(Events.ShopGemsFailure_Format, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.TrophiesCount,
				Parameters.GemsCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.DaysSinceInstall
			}),
			
			new KeyValuePair<string,string[]>(Events.AvatarInitialSelect, new string[]{Parameters.FirstAvatarSlected_Custom}),
			
			new KeyValuePair<string,string[]>(Events.AvatarUpgradeTap, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.AvatarUnlocked_Custom,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),
			new KeyValuePair<string,string[]>(Events.AvatarUpgradeSuccess, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.AvatarUnlocked_Custom,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),
			new KeyValuePair<string,string[]>(Events.AvatarChange, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.DaysSinceInstall
				}),
			
			new KeyValuePair<string,string[]>(Events.InsufficientCoinsTap, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.AvatarPurchasedCancelCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),
			new KeyValuePair<string,string[]>(Events.InsufficientCoinsBuy, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.AvatarPurchasedCancelCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),
			
			new KeyValuePair<string,string[]>(Events.InsufficientGemsTap, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),
			new KeyValuePair<string,string[]>(Events.InsufficientGemsBuy, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),

			new KeyValuePair<string,string[]>(Events.GemsUseNow, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,
				Parameters.AvatarPurchasedCount,
				Parameters.GemsPurchaseCancelCount,
				Parameters.CurrencyType_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.DaysSinceInstall
				}),
			
			new KeyValuePair<string,string[]>(Events.AdShown, new string[] {Parameters.AdId}),
			new KeyValuePair<string,string[]>(Events.AdClicked, new string[] {Parameters.AdId}),
			new KeyValuePair<string,string[]>(Events.AdClosed, new string[] {Parameters.AdId}),
			
			//Energy
			new KeyValuePair<string, string[]>(Events.EnergyLost, new string[] {
				Parameters.VIA_Custom,
				Parameters.HighestPlayerLevelOwned,
				Parameters.NumberOfGamesCompleted,
				Parameters.TotalChallengesCompleted,				
				Parameters.CoinsCount,		
				Parameters.GemsCount,
				Parameters.CurrentAvatarSelected,		
				Parameters.AvatarPurchasedCount,
				Parameters.TrophiesCount,
				Parameters.LifeRemaining,
				Parameters.CurrentLevelSelected,
				Parameters.DaysSinceInstall,
				Parameters.CharacterLevel_Custom
			}),
			
			//Multiplayer
			new KeyValuePair<string, string[]>(Events.MultiplayerButtonTapped, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.DaysSinceInstall,Parameters.DeviceModel,Parameters.CurrentAvatarSelected,Parameters.AvatarPurchasedCount}),
			new KeyValuePair<string, string[]>(Events.MultiplayerCreateGameTapped, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.DaysSinceInstall,Parameters.DeviceModel,Parameters.CurrentAvatarSelected,Parameters.AvatarPurchasedCount}),
			new KeyValuePair<string, string[]>(Events.MultiplayerJoinGameTapped, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.DaysSinceInstall,Parameters.DeviceModel,Parameters.CurrentAvatarSelected,Parameters.AvatarPurchasedCount}),
			new KeyValuePair<string, string[]>(Events.MultiplayerCreateGameSuccess, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.DaysSinceInstall,Parameters.DeviceModel,Parameters.CurrentAvatarSelected,Parameters.AvatarPurchasedCount}),
			new KeyValuePair<string, string[]>(Events.MultiplayerJoinGameSuccess, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.NumberOfGamesCompleted,Parameters.TotalChallengesCompleted,Parameters.CoinsCount,Parameters.TrophiesCount,Parameters.GemsCount,Parameters.DaysSinceInstall,Parameters.DeviceModel,Parameters.CurrentAvatarSelected,Parameters.AvatarPurchasedCount}),
			
			new KeyValuePair<string, string[]>(Events.DailyReward, new string[] { 
				Parameters.AvatarPurchasedCount,
				Parameters.CurrentAvatarSelected,
				Parameters.CoinsCount,
				Parameters.GemsCount,
				Parameters.HighestPlayerLevelOwned,
				Parameters.CharacterLevel_Custom,
				Parameters.CurrencyAmount_Custom,
				Parameters.CurrencyType_Custom,
				Parameters.DayNumber,
				Parameters.DaysSinceInstall
				}),
			
			new KeyValuePair<string, string[]>(Events.OfferInviteSuccess, new string[] {Parameters.AvatarPurchasedCount,Parameters.CurrentAvatarSelected,Parameters.CoinsCount,Parameters.GemsCount,Parameters.HighestPlayerLevelOwned,Parameters.CharacterLevel_Custom,Parameters.CurrencyType_Custom}),
			new KeyValuePair<string, string[]>(Events.OfferLoginSuccess, new string[] {Parameters.AvatarPurchasedCount,Parameters.CurrentAvatarSelected,Parameters.CoinsCount,Parameters.GemsCount,Parameters.HighestPlayerLevelOwned,Parameters.CharacterLevel_Custom,Parameters.CurrencyType_Custom}),
			
			new KeyValuePair<string, string[]>(Events.RacePauseReplayButtonTap, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.AvatarPurchasedCount,Parameters.CoinsCount,Parameters.GemsCount,Parameters.CurrentAvatarSelected}),
			new KeyValuePair<string, string[]>(Events.RacePauseResumeButtonTap, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.AvatarPurchasedCount,Parameters.CoinsCount,Parameters.GemsCount,Parameters.CurrentAvatarSelected}),
			new KeyValuePair<string, string[]>(Events.RacePauseHomeButtonTap, new string[] {Parameters.HighestPlayerLevelOwned,Parameters.AvatarPurchasedCount,Parameters.CoinsCount,Parameters.GemsCount,Parameters.CurrentAvatarSelected}),
			
			new KeyValuePair<string, string[]>(Events.InteractiveAd_AfterTryTapped_Claim, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_AfterTryTapped_Close, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_ChallengesFailure, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_ChallengesSuccess, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_ClosedAfterChallenges, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_ClosedBeforeChallenges, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_ImpressionAfterRace, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_ImpressionTappedFreeCharacter, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_InstallTapped, InteractiveAdParameters()),
			new KeyValuePair<string, string[]>(Events.InteractiveAd_TappedTry, InteractiveAdParameters())

	}).ToDictionary(p => p.Key, p => p.Value);
	
	static Dictionary<string, int> lb;

	/// <summary>
	/// Supplies the shared key list for the ten interactive-ad entries, returning a fresh array on
	/// each call so the entries do not share one array. It reads only constants, so it is safe to
	/// call from the static field initializer regardless of field order.
	/// </summary>
	static string[] InteractiveAdParameters()
	{
		return new string[] {
			Parameters.CurrentAvatarSelected,
			Parameters.AvatarPurchasedCount,
			Parameters.HighestPlayerLevelOwned,
			Parameters.NumberOfGamesCompleted,
			Parameters.TotalChallengesCompleted,
			Parameters.CoinsCount,
			Parameters.TrophiesCount,
			Parameters.GemsCount,
			Parameters.CurrencyType_Custom,
			Parameters.CurrencyAmount_Custom,
			Parameters.DaysSinceInstall
		};
	}

	/// <summary>
	/// Resolves one parameter key to a string by reading live game state at the moment the event is
	/// logged, so the value reflects that moment rather than when the event was registered. Keys
	/// without a case fall through to default and return string.Empty. Values that must not be
	/// empty have to be placed in the dictionary by the caller beforehand.
	/// </summary>
	static string GetParameterValue(string parameter)
	{
		string val = string.Empty;
		switch(parameter)
		{
			case Parameters.DeviceID:
				val = Util.DeviceId;
				break;
			case Parameters.DeviceModel:
				val = Util.DeviceModel;
				break;
			case Parameters.DaysSinceInstall:
				val = PlayerProfile.DaysSinceInstall.ToString();
				break;
			case Parameters.HighestPlayerLevelOwned:
				val = CharacterManager.HighestCharacterLevelOwned.ToString();
				break;
			case Parameters.CurrentAvatarSelected:
				val = PlayerProfile.CurrentCharacterName;
				break;
			case Parameters.AvatarPurchasedCount:
				// Reads Length directly, so CharactersOwnedTuple must be non-null whenever an
				// event listing AvatarPurchasedCount is logged without that key supplied.
				val = PlayerProfile.CharactersOwnedTuple.Length.ToString();
				break;
			case Parameters.NumberOfGamesCompleted:
				val = ZoneManager.TotalGamesPlayed.ToString();
				break;
			case Parameters.TotalChallengesCompleted:
				val = ChallengeManager.TotalChallengesCompleted.ToString();
				break;
			case Parameters.CoinsCount:
				val = PlayerProfile.Coins.ToString();
				break;
			case Parameters.TrophiesCount:
				val = PlayerProfile.CurrentTrophies.ToString();
				break;
			case Parameters.GemsCount:
				val = PlayerProfile.CurrentGems.ToString();
				break;
			case Parameters.FacebookCancellationCount:
				val = FacebookSDK.FacebookFailureCount.ToString();
				break;
			case Parameters.AvatarPurchasedCancelCount:
				val = CharacterManager.CharacterPurchaseCancelCount.ToString();
				break;
			case Parameters.GemsPurchaseCancelCount:
				val = Store.GemsPurchaseCancelCount.ToString();
				break;
			case Parameters.CurrentEnergyLevel:
				val = PlayerProfile.CurrentEnergyPoints.ToString();
				break;
			case Parameters.LifeRemaining:
				val = PlayerProfile.CurrentEnergyPoints.ToString();
				break;
			case Parameters.CharacterLevel_Custom:
				val = PlayerProfile.CurrentCharacterLevel.ToString();
				break;

			// Keys such as VIA_Custom, AdId, LevelClicked_Custom or CurrencyAmount_Custom land
			// here and come back empty.
			default:
				break;
			
		}
		return val;
	}

	/// <summary>
	/// Adds an entry for each listed name the dictionary does not already hold. Values the caller
	/// put in therefore take priority over computed ones, and a name listed twice is added only
	/// once. Does nothing when either argument is null. The caller's dictionary is changed in
	/// place, so after LogEvent returns it also holds the filled values.
	/// </summary>
	static void AddMissingParameters(string[] parameterNames, Dictionary<string, string> parameters)
	{
		if(parameterNames != null && parameters != null)
		{
			foreach (var p in parameterNames) 
			{
				if(!parameters.ContainsKey(p))
				{
					// GetParameterValue runs only for missing keys, so game state is read just for
					// the values actually needed.
					parameters.Add(p, GetParameterValue(p));
				}
			}						
		}

	}
	
	//Every event should go through these methods in order to be logged
	public static void LogEvent(string eventName)
	{
		// Starts from a new empty dictionary, so every value sent comes from GetParameterValue. An
		// event with no EventParameters entry is sent with nothing packed into PP.
		LogEvent (eventName, new Dictionary<string, string>());
	}

	/// <summary>
	/// Sends eventName unchanged, so a format string passed here would be logged with its
	/// placeholders still in it. The dictionary must not be null: AddMissingParameters skips a null
	/// one, but FlurryParamFromDict then enumerates it and throws a NullReferenceException.
	/// </summary>
	public static void LogEvent(string eventName, Dictionary<string, string> parameterDictionary)
	{
		// An event with no entry yields null, which AddMissingParameters treats as nothing to add.
		string[] parameterNames = EventParameters.ContainsKey(eventName) == true ? EventParameters[eventName] : null;
		
		AddMissingParameters(parameterNames,parameterDictionary);
		
		ProviderLogEvent(eventName,parameterDictionary);
	}
	

	/// <summary>
	/// Looks up eventFormat before formatting it, which is why EventParameters keys format events
	/// by their raw text. For example, MapFBLoginTapFormat with "3" finds its six keys and is sent
	/// as Map-Z3-FBLogin-Tap.
	/// </summary>
	public static void LogEvent(string eventFormat, string eventFormatParameter, Dictionary<string,string> parameterDictionary)
	{
		string[] parameterNames = EventParameters.ContainsKey(eventFormat) == true ? EventParameters[eventFormat] : null;
		
		// string.Format throws a FormatException if eventFormat uses a placeholder above {0}, such
		// as the {1} in ZoneLevelGameCompletedFormat; that name needs the next overload. A name
		// with no placeholders comes back unchanged.
		string eventName = string.Format (eventFormat, eventFormatParameter);
		
		AddMissingParameters(parameterNames,parameterDictionary);
		
		ProviderLogEvent(eventName,parameterDictionary);
	}

	/// <summary>
	/// Same lookup, fill and send steps for names with two placeholders. For example,
	/// ZoneLevelGameCompletedFormat with "2" and "5" becomes Z2-L5-GameCompleted, and since it has
	/// no entry only the caller's parameters are sent.
	/// </summary>
	public static void LogEvent(string eventFormat, string eventFormatParameter_01, string eventFormatParameter_02, Dictionary<string,string> parameterDictionary)
	{
		string[] parameterNames = EventParameters.ContainsKey(eventFormat) == true ? EventParameters[eventFormat] : null;
		
		string eventName = string.Format (eventFormat, eventFormatParameter_01, eventFormatParameter_02);
		
		AddMissingParameters(parameterNames,parameterDictionary);
	
		ProviderLogEvent(eventName,parameterDictionary);
	}
	
	
    /// <summary>
    /// Packs every parameter into one Flurry parameter named PP, so Flurry receives a single
    /// parameter per event rather than one per key.
    /// </summary>
    private static void ProviderLogEvent(string eventName, Dictionary<string,string> parameters)
	{
        string ppParam = FlurryParamFromDict(parameters);
        var dictParams = new Dictionary<string, string>{ {"PP", ppParam} };

        // Calls FlurrySessionManager.instance directly with no check, so it must be assigned
        // before any event is logged.
        FlurrySessionManager.instance.LogEvent(eventName, dictParams);

		return;
	}

    /// <summary>
    /// Writes each pair as key:value followed by ';', in the dictionary's enumeration order; {AI:7,
    /// DI:abc} gives "AI:7;DI:abc". Keys and values are written without escaping, so any ':' or ';'
    /// inside them appears as is. A null dictionary throws here.
    /// </summary>
    public static string FlurryParamFromDict(Dictionary<string, string> parameters)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var kvp in parameters)
        {
            sb.Append(kvp.Key).Append(":").Append(kvp.Value).Append(';');
        }
        var res = sb.ToString();
        // Removes the separator after the last pair. TrimEnd strips every trailing ';', so a ';'
        // at the end of the last value is removed as well, and an empty dictionary gives an empty
        // string.
        res = res.TrimEnd(';');
        return res;
    }

}

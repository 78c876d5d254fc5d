/*
 * Wraps the PlayGameServices plugin for sign-in, the achievements screen and unlocking or
 * incrementing achievements. It also turns game events (race wins, coins earned, zones reached)
 * into calls that use the ids held in AchievementType. Authenticate adds the caller's handlers to
 * GPGManager's events before it starts sign-in. CheckAlreadyUnlockedAchievements uses a flag in
 * LocalStorage so that its catch-up unlocks for an existing profile run only once.
 */
using UnityEngine;
using System;

public class AchievementManager
{
    public static void SetToastSettings()
    {
        PlayGameServices.setToastSettings( GPGToastPlacement.TOP );
    }


    /// <summary>
    /// The handlers are added with += and are never removed here. Calling this twice subscribes
    /// them twice, so each one then runs once per subscription.
    /// </summary>
    public static void Authenticate(Action<string> authenticationSucceededEvent, Action<string> authenticationFailedEvent)
    {
        GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
        GPGManager.authenticationFailedEvent += authenticationFailedEvent;
        // Sign-in starts only after both events are subscribed, so a result raised by authenticate
        // reaches the caller.
        PlayGameServices.authenticate();
    }

    public static void SignOut()
    {
        PlayGameServices.signOut();
    }

    public static bool IsSignedIn()
    {
        return PlayGameServices.isSignedIn();
    }


    public static void ReloadAchievementAndLeaderboardData()
    {
        PlayGameServices.reloadAchievementAndLeaderboardData();
    }


    public static void ShowAchievements()
    {
        PlayGameServices.showAchievements();
    }

    /// <summary>
    /// Notifications default to on. The catch-up path passes false so that bulk unlocks stay
    /// silent.
    /// </summary>
    public static void UnlockAchievement(string achievementId, bool showsCompletionNotification = true )
    {
        PlayGameServices.unlockAchievement(achievementId, showsCompletionNotification);
    }


    /// <summary>
    /// numSteps is added to the achievement's stored progress. It does not replace that progress.
    /// </summary>
    public static void IncrementAchievement(string achievementId, int numSteps)
    {
        PlayGameServices.incrementAchievement(achievementId, numSteps);
    }


    public static void EnableDebugLog(bool shouldEnable)
    {
        PlayGameServices.enableDebugLog(shouldEnable);
    }

    /// <summary>
    /// Every win repeats the first-win unlock and adds one step to both win counters. For example,
    /// the tenth win brings Win10Races_INC to 10 steps.
    /// </summary>
    public static void SetWinAchievements()
    {
        UnlockAchievement(AchievementType.WinYourFirstRace);
        IncrementAchievement(AchievementType.Win10Races_INC, 1);
        IncrementAchievement(AchievementType.Win50Races_INC, 1);
    }

    /// <summary>
    /// The same coin amount feeds all three coin achievements. Earning 150 coins adds 150 steps to
    /// each of the 2000, 6000 and 10000 counters.
    /// </summary>
    public static void SetCoinEarnAchievements(int coins)
    {
        IncrementAchievement(AchievementType.Earn2000Coins_INC, coins);
        IncrementAchievement(AchievementType.Earn6000Coins_INC, coins);
        IncrementAchievement(AchievementType.Earn10000Coins_INC, coins);
    }

    /// <summary>
    /// Only zones 2 to 7 have an achievement. Any other zone number, including 1, does nothing.
    /// </summary>
    public static void SetZoneUnlockAchievement(int zone)
    {
        switch (zone)
        {
            case 2:
                UnlockAchievement(AchievementType.UnlockZone2);
                break;
            case 3:
                UnlockAchievement(AchievementType.UnlockZone3);
                break;
            case 4:
                UnlockAchievement(AchievementType.UnlockZone4);
                break;
            case 5:
                UnlockAchievement(AchievementType.UnlockZone5);
                break;
            case 6:
                UnlockAchievement(AchievementType.UnlockZone6);
                break;
            case 7:
                UnlockAchievement(AchievementType.UnlockZone7);
                break;
        }
    }

    /// <summary>
    /// Catch-up for a profile that made progress before achievements were tracked. It unlocks every
    /// zone reached and credits the current coin balance.
    /// </summary>
    public static void CheckAlreadyUnlockedAchievements()
    {
        bool alreadyChecked = LocalStorage.Instance.GetBool("chkdach");

        if (alreadyChecked == true)
            return;//since already all achievements are checked and unlocked once only need to check afresh profile

        // The flag is saved before the unlocks run. If a call below throws, the catch-up is not
        // retried on the next run.
        LocalStorage.Instance.SetBool("chkdach", true);

        int currentZone = ZoneManager.CurrentZoneNumber;

        // Reaching a zone implies every lower zone, so each case unlocks its own zone down to zone
        // 2. Zone 4, for example, unlocks 4, 3 and 2. Notifications are off for all of them.
        switch (currentZone)
        {
            case 7:
                UnlockAchievement(AchievementType.UnlockZone7, false);
                UnlockAchievement(AchievementType.UnlockZone6, false);
                UnlockAchievement(AchievementType.UnlockZone5, false);
                UnlockAchievement(AchievementType.UnlockZone4, false);
                UnlockAchievement(AchievementType.UnlockZone3, false);
                UnlockAchievement(AchievementType.UnlockZone2, false);
                break;
            case 6:
                UnlockAchievement(AchievementType.UnlockZone6, false);
                UnlockAchievement(AchievementType.UnlockZone5, false);
                UnlockAchievement(AchievementType.UnlockZone4, false);
                UnlockAchievement(AchievementType.UnlockZone3, false);
                UnlockAchievement(AchievementType.UnlockZone2, false);
                break;
            case 5:
                UnlockAchievement(AchievementType.UnlockZone5,false);
                UnlockAchievement(AchievementType.UnlockZone4, false);
                UnlockAchievement(AchievementType.UnlockZone3, false);
                UnlockAchievement(AchievementType.UnlockZone2, false);
                break;
            case 4:
                UnlockAchievement(AchievementType.UnlockZone4, false);
                UnlockAchievement(AchievementType.UnlockZone3, false);
                UnlockAchievement(AchievementType.UnlockZone2, false);
                break;
            case 3:
                UnlockAchievement(AchievementType.UnlockZone3, false);
                UnlockAchievement(AchievementType.UnlockZone2, false);
                break;
            case 2:
                UnlockAchievement(AchievementType.UnlockZone2, false);
                break;
        }

        // The whole current balance is sent as increments once. Later earnings are added by
        // SetCoinEarnAchievements as they occur.
        SetCoinEarnAchievements(PlayerProfile.Coins);
    }
}


/// <summary>
/// Achievement ids passed to PlayGameServices. Names ending in _INC mark incremental achievements,
/// which go through IncrementAchievement with a step count.
/// </summary>
public class AchievementType
{
    public const string WinYourFirstRace = "ACHIEVEMENT_ID_WIN_YOUR_FIRST_RACE";
    public const string ConnectWithFacebook = "ACHIEVEMENT_ID_CONNECT_WITH_FACEBOOK";
    public const string BuyNewCharacter = "ACHIEVEMENT_ID_BUY_NEW_CHARACTER";

    public const string UnlockZone2 = "ACHIEVEMENT_ID_UNLOCK_ZONE_2";
    public const string UnlockZone3 = "ACHIEVEMENT_ID_UNLOCK_ZONE_3";
    public const string UnlockZone4 = "ACHIEVEMENT_ID_UNLOCK_ZONE_4";
    public const string UnlockZone5 = "ACHIEVEMENT_ID_UNLOCK_ZONE_5";
    public const string UnlockZone6 = "ACHIEVEMENT_ID_UNLOCK_ZONE_6";
    public const string UnlockZone7 = "ACHIEVEMENT_ID_UNLOCK_ZONE_7";

    public const string Earn2000Coins_INC = "ACHIEVEMENT_ID_EARN_2000_COINS";
    public const string Collect30Powerups_INC = "ACHIEVEMENT_ID_COLLECT_30_POWERUPS";
    public const string Die50Times_INC = "ACHIEVEMENT_ID_DIE_50_TIMES";
    public const string Win10Races_INC = "ACHIEVEMENT_ID_WIN_10_RACES";
    public const string Win50Races_INC = "ACHIEVEMENT_ID_WIN_50_RACES";
    public const string Earn6000Coins_INC = "ACHIEVEMENT_ID_EARN_6000_COINS";
    public const string Earn10000Coins_INC = "ACHIEVEMENT_ID_EARN_10000_COINS";
}

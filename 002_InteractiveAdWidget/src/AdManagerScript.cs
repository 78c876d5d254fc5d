/*
 * Picks and shows a cross-promotion ad from a ten-slot rotation whose position is kept in
 * PlayerPrefs under "AdDisplayIndex". ShowAd reads the current slot and advances the stored index
 * through SetNextShowAd before acting. It then pushes an ad scene, or calls CloseAd straight away
 * when the slot is a DFP slot or the promoted game is already installed. SetNextShowAd skips past
 * promo slots for installed games. CloseAd is the shared exit: it returns to the zone menu or,
 * after a race without a tap on next, starts a single-player replay that costs one energy point.
 */
using UnityEngine;

using System.Collections.Generic;

public class AdManagerScript {
    /// <summary>
    /// Slot ids 0 to 9 alternate a promo slot with a DFP slot; AD_MAX_ID is the rotation length,
    /// used as the modulus.
    /// </summary>
    public const int AD_DVALE_HATCH = 0;
    public const int AD_DFP_1 = 1;
    public const int AD_NJDASH_EYES = 2;
    public const int AD_DFP_2 = 3;

    public const int AD_DVALE_RACE = 4;
    public const int AD_DFP_3 = 5;
    public const int AD_NJDASH_SPACE = 6;
    public const int AD_DFP_4 = 7;
    public const int AD_NJDASH_3 = 8;
    public const int AD_DFP_5 = 9;
    
    public const int AD_MAX_ID = 10;

    private static bool ShouldShowNJDashAd = true;
    public static int AdToShow()
    {
        // PlayerPrefs.GetInt returns 0 when the key was never saved, so a first run starts at slot
        // 0.
        return PlayerPrefs.GetInt("AdDisplayIndex");
    }
    public static void ShowAd()
    {

        DFPAdHandler.Instance.RequestInterstitial();

        GameManager.Instance.StopMenuMusic();
        
        // The impression is logged before the slot is known, so it is counted even when the chosen
        // slot closes at once.
        if(GameManager.Instance.didStartAdAfterRace || GameManager.Instance.didTapNextAfterRace) {
            GameEvents.LogEvent("InteractiveAd_ImpressionAfterRace");
        }
        else {
            GameEvents.LogEvent("InteractiveAd_ImpressionTappedFreeCharacter");
        }
        GameManager.Instance.ChangeGameState(GameState.InteractiveNinjaAd);

        int iCurrentAdToShow = AdToShow();

        // A stored value outside 0 to 9 matches no case, so no scene is pushed, CloseAd is not
        // called and the index is not advanced.
        switch (iCurrentAdToShow)
        {
            case AD_DVALE_HATCH:
            case AD_DVALE_RACE:
                {
                    // The index is advanced before the ad shows, so the next call moves on even if
                    // this ad is closed early.
                    SetNextShowAd();
                    
                    // The +2 skip in SetNextShowAd can land on a promo slot without checking that
                    // slot's game, so this install check decides between showing it and closing.
                    if (!GameManager.Instance.IsDragonValeInstalled)
                    {
                        ShowDragonValeAd(iCurrentAdToShow);
                    }
                    else
                    {
                        CloseAd();
                    }
                    break;
                }
            case AD_DFP_1: //1
            case AD_DFP_2: //3
            case AD_DFP_3: //5
            case AD_DFP_4: //7
            case AD_DFP_5: //9
                {
                    // DFP slots push no scene here and go straight to CloseAd.
                    SetNextShowAd();
                    CloseAd();
                    break;
                }
            case AD_NJDASH_EYES: //2
            case AD_NJDASH_SPACE: //6
            case AD_NJDASH_3: //8
                {
                     SetNextShowAd();
                    if (!GameManager.Instance.IsNinJumpDashInstalled)
                    {
                        GameEvents.LogEvent("NJDashAdShown");
                        SceneManager.PushScene("AdStartScene", false);
                    }
                    else
                    {
                        CloseAd();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Stores (current + 1) % 10, plus 2 more when that slot promotes an installed game. Example:
    /// stored 3 gives 4 (DVALE_RACE); with DragonVale installed it becomes (4 + 2) % 10 = 6, a
    /// NinJump Dash slot stored without its own install check. Stored 9 wraps to 0.
    /// </summary>
    public static void SetNextShowAd() {
        int iCurrentAdToShow = AdToShow();
        Util.Log(" iCurrentAdToShow :- " + iCurrentAdToShow);
        int iNextAdToShow = (iCurrentAdToShow + 1) % AD_MAX_ID;
        Util.Log(" iNextAdToShow  1 :- " + iNextAdToShow);
        switch(iNextAdToShow)
        {
            case AD_DVALE_HATCH:
            case AD_DVALE_RACE:
                { 
                    if(GameManager.Instance.IsDragonValeInstalled)
                    {
                        iNextAdToShow = (iNextAdToShow + 2) % AD_MAX_ID;
                        PlayerPrefs.SetInt("AdDisplayIndex", iNextAdToShow);
                    }
                    else
                    { 
                        PlayerPrefs.SetInt("AdDisplayIndex", iNextAdToShow);
                    }
                    Util.Log(" iNextAdToShow  2 :- " + iNextAdToShow);
                    break;
                }
            case AD_DFP_1: //1
            case AD_DFP_2: //3
            case AD_DFP_3: //5
            case AD_DFP_4: //7
            case AD_DFP_5: //9
                {
                    PlayerPrefs.SetInt("AdDisplayIndex", iNextAdToShow);
                    Util.Log(" iNextAdToShow  2 :- " + iNextAdToShow);
                    break;
                }
            case AD_NJDASH_EYES: //2                        
            case AD_NJDASH_SPACE: //6
            case AD_NJDASH_3: //8
                {
                    if(GameManager.Instance.IsNinJumpDashInstalled)
                    {
                        iNextAdToShow = (iNextAdToShow + 2) % AD_MAX_ID;
                        PlayerPrefs.SetInt("AdDisplayIndex", iNextAdToShow);
                    }
                    else
                    { 
                        PlayerPrefs.SetInt("AdDisplayIndex", iNextAdToShow);
                    }
                    Util.Log(" iNextAdToShow  2 :- " + iNextAdToShow);
                    break;
                }
        }
    }
    
    /// <summary>
    /// Records which DragonVale ad to show in the shared Constants.adType before pushing MainScene;
    /// any value other than AD_DVALE_HATCH gives the race ad.
    /// </summary>
    private static void ShowDragonValeAd(int adToShow)
    {
        if (adToShow == AD_DVALE_HATCH)
        {
            Constants.adType = Constants.AdType.HatchAd;
            GameEvents.LogEvent("DVHatchAdShown");
            Util.Log("[AdManagerScript] ShowAd. About to show Hatch Ad.");
        }
        else
        {
            Constants.adType = Constants.AdType.RaceAd;
            GameEvents.LogEvent("DVRaceAdShown");
            Util.Log("[AdManagerScript] ShowAd. About to show Race Ad.");
        }
      
        SceneManager.PushScene("MainScene", false);
    }
    
    /// <summary>
    /// Called when an ad scene closes and directly from ShowAd for skipped slots.
    /// didStartAdAfterRace and didTapNextAfterRace choose between the zone menu and a replay of the
    /// current level.
    /// </summary>
    public static void CloseAd()
    {
        Util.Log("Ad callback called");
        GameManager.Instance.StopMenuMusic();
        if(GameManager.Instance.didStartAdAfterRace)
        {
            // Clearing the flag first means a later call takes the plain menu branch.
            GameManager.Instance.didStartAdAfterRace = false;
            if(GameManager.Instance.didTapNextAfterRace)
            {
                if (Object.FindObjectOfType(typeof(GameManager)) != null)
	    		{
	        	    GameManager.Instance.m_LobbyPlayers.Clear();
					GameManager.Instance.ChangeGameState(GameState.Menu);
                	SceneManager.PopSceneTo("ZoneSelectionScene", true);
				}
            }
            else
            {
                // Outside single player this branch only clears the flag, and no scene change
                // happens.
                if(GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
                {
                    GameManager.Instance.m_GameStats = new System.Collections.Generic.Dictionary<string, GameStats>();
                    GameManager.Instance.m_SessionId = System.Guid.NewGuid();
                    // A full bar starts the refill timer now because the decrement below drops it
                    // under the maximum; e.g. 5 of 5 becomes 4 with the refill time set to now.
                    if(PlayerProfile.CurrentEnergyPoints == PlayerProfile.MaxEnergyPoints)
                    {
                        PlayerProfile.LastEnergyRefillTime = System.DateTime.Now;
                    }
                    PlayerProfile.CurrentEnergyPoints--;
                    PlayerProfile.LastPlayedTime = System.DateTime.Now;
                    string eventID = "Energy-Lost";
                    Dictionary<string, string> eventParameters = new Dictionary<string, string>();
                    eventParameters.Add("VIA", "Replay");
                    eventParameters.Add("LS", GameManager.Instance.m_CurrentGamePlayLevelNumber.ToString());
                    GameEvents.LogEvent(eventID, eventParameters);
                    Util.Log("Loading level: " + GameManager.Instance.m_CurrentGamePlayLevelNumber);
                    SceneManager.PopSceneTo("ZoneSelectionScene", true);
                    GameManager.Instance.ChangeGameState(GameState.GamePlay);
                    GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
                }
            }
		}
        else
        {
             if (Object.FindObjectOfType(typeof(GameManager)) != null)
	    	 {
	        	GameManager.Instance.m_LobbyPlayers.Clear();
				GameManager.Instance.ChangeGameState(GameState.Menu);
                SceneManager.PopSceneTo("ZoneSelectionScene", true);
			 }
        }
    }
}

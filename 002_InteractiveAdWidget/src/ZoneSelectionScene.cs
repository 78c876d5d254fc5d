/*
 * Drives the zone map screen. Each zone object in m_ZonesList is bound to the zone at the same
 * index in ZoneManager.AllZones and laid out as a screen-sized page of a centering grid. Dragging
 * or tapping keeps the stored current zone index, page dots, next/previous buttons and leaderboard
 * label in step. Tapping a level goes through OnLevelSelect, which either pushes the challenge
 * scene or opens a character upgrade, low energy or race lock popup. Zone and race unlocks, gem
 * shortfalls and account migration share one PopUp whose callbacks are swapped by method name,
 * with m_SelectedUnLockZonePopup and m_SelectedLevel carrying the chosen zone or level from the
 * tap to the confirming callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DragonVale;

public class ZoneSelectionScene : MonoBehaviour
{
    public HudBarScript m_hud;
    /// <summary>
    /// Shared message popup. Each flow stores the name of the method on this object to run on OK or
    /// cancel before calling Show, so the last flow to set a name decides what the next tap does.
    /// </summary>
    public PopUp m_Popup;
    public GameObject m_MainGrid;
    public GameObject m_BackButton;
    public GameObject m_NextButton;
    public GameObject m_PrevButton;
    public GameObject m_EnergyButton;
    public GameObject m_NinJumpAdButton;
    /// <summary>
    /// Scene-placed low energy popup, used only when the previous scene left a "lowEnergy"
    /// attribute; other low energy cases instantiate a fresh prefab in ShowLowEnergyPopup.
    /// </summary>
    public EnergyPopupScript m_LowEnergyPopup;
    public GameObject m_FriendsGiftPopup;

    public UIScrollView m_DragablePanel;
    GameObject m_CenteredObject;

    /// <summary>
    /// The getter returns false, so every place that checks it leaves m_NinJumpAdButton hidden:
    /// Start, Update each frame, PrevOnTap and UpdateGridPageControl.
    /// </summary>
    private bool shouldShowNinjumpAdCharacter
    {
        get
        {
			return false;
        }
    }

    public GameObject m_ZonePanel;
    public GameObject m_Foreground;
    public GameObject m_DotGrid;
    /// <summary>
    /// Matched to ZoneManager.AllZones by position and renamed to the zone names in Start, which
    /// lets DragFinished turn a centered object's name back into an index.
    /// </summary>
    public List<GameObject> m_ZonesList;
    public List<Material> m_MaterialList; // For hue change

    /// <summary>
    /// LocalStorage key for the zone page to show. It is written on every page change and by a
    /// recently unlocked zone in Start, read in PopulateScreen, and reset to 0 on leaving through
    /// the back button.
    /// </summary>
    private const string CURRENT_ZONE_KEY = "current_zone_index";
    /// <summary>
    /// One page dot per zone, indexed like m_ZonesList; UpdateGridPageControl marks only the dot at
    /// m_iCurrentZoneIndex.
    /// </summary>
    public List<UISprite> m_RadioButtons;
    public GameObject m_BackgroundTexture;
    bool m_bTriggerHueChange;
    float m_fHueValue;
    float m_fCurrentHueValue;

    bool m_DonePopulating;
    int m_iCurrentZoneIndex;
    /// <summary>
    /// Lock popup of the zone being unlocked; OnZoneUnlockConfirmation, OnAwardCollectConfirmation
    /// and OnGemsPurchaseConfirm read the zone from it after the confirmation tap.
    /// </summary>
    GameObject m_SelectedUnLockZonePopup;
    /// <summary>
    /// Holds the background texture's local scale, which becomes the grid cell size so one zone
    /// fills one page.
    /// </summary>
    Vector3 m_ScreenSize;

    private IDictionary<string, object> m_ProfileObject;
    // Z index for gift popup
    int m_GiftPopupZIndex;

    public GameObject m_OfferButton;
    public UILabel m_OffersCount;
    public GameObject m_LeaderboardButton;
    public GameObject m_ChangeCharacterMessage;
    public GameObject m_RaceLockedPopup;
    public GameObject m_RaceLockPopupCloseButton;
    public GameObject m_UnlockRaceButton;
    public UILabel m_UnlockRaceGemsCount;
    public UILabel m_UnlockRaceGemsText;
    /// <summary>
    /// Checkpoint last tapped in OnLevelSelect; the race unlock and gem purchase callbacks read its
    /// level.
    /// </summary>
    LevelCheckPoint m_SelectedLevel;
    /// <summary>
    /// Set once a level is launched so taps on levels, back, next and previous are ignored during
    /// the 0.3 second energy animation before the scene push.
    /// </summary>
    bool isTouchDisabled;
    public AudioClip m_UnlockZoneSound;
    public AudioClip m_UnlockWithGemsSound;
    /// <summary>
    /// Marks that the pending zone unlock confirmation came from the gem path, so the first zone
    /// reopened in OnZoneUnlockConfirmation plays the gem sound; OnPopupCancel clears it.
    /// </summary>
    bool _IsUnlockWithGems;
    /// <summary>
    /// Set when a daily reward, low energy or tutorial popup is up; while true, Start skips the ad
    /// and rate-us checks and PopulateScreen skips the low energy and gift popups, so only one
    /// popup opens at a time.
    /// </summary>
    bool _IsShowingAPopup;
    GameObject accountMigrationPopup;

    void Start()
    {
        isTouchDisabled = false;
        _IsUnlockWithGems = false;
        _IsShowingAPopup = false;
        // Starting depth for gift popups; each new one is placed 5 lower, so the first sits at
        // -55, the second at -60.
        m_GiftPopupZIndex = -50;
        // Make the popup target as this gameobject, so we receive the events there
        m_Popup.m_ListenerObject = gameObject;

        // Set the receiver function names
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";

        // Create zone objects and populate the grid with zone islands
        List<ZoneInfo> zones = ZoneManager.AllZones;
        
        // Showing and Hiding NinJump Ad Character button
        if (shouldShowNinjumpAdCharacter)
        {
            m_NinJumpAdButton.SetActive(true);
        } 
        else
        {
            m_NinJumpAdButton.SetActive(false);
        }

        // Only indices present in both lists are bound. With 8 zones and 6 zone objects, zones 6
        // and 7 get no map page.
        for (int i = 0; i < zones.Count; i++)
        {
            if (i < m_ZonesList.Count)
            {
                GameObject zoneObj = m_ZonesList[i];
                ZoneInfo zone = zones[i];
                BoxCollider dragLimitCollider = zoneObj.GetComponent<BoxCollider>();
                // Sized to the screen's pixel width and height, keeping the collider's original
                // depth.
                dragLimitCollider.size = new Vector3(Screen.width, Screen.height, dragLimitCollider.size.z);
                // Renaming to the zone name is what GetZoneIndexForZone matches on when a drag
                // ends.
                zoneObj.name = zone.Name;
                LevelCheckPoint[] levelCheckpoints = zoneObj.GetComponentsInChildren<LevelCheckPoint>();
                WorldLockPopupScript popup = zoneObj.GetComponentInChildren<WorldLockPopupScript>();

                if (popup)
                {
                    popup.m_Target = this.gameObject;
                    popup.m_ZoneGameObject = zoneObj;
                }

                // Levels pair with the zone object's child checkpoints by order; extra levels
                // without a checkpoint keep a null CheckpointGameObject, which the unlock paths
                // test before activating.
                for (int j = 0; j < zone.Levels.Count; j++)
                {
                    if (j < levelCheckpoints.Length)
                    {
                        LevelInfo level = zone.Levels[j];
                        LevelCheckPoint checkpoint = levelCheckpoints[j];
                        level.CheckpointGameObject = checkpoint.gameObject;
                        checkpoint.m_LevelInfo = level;
                        checkpoint.m_Target = this.gameObject;
                        // SetProgress(0) is overwritten below when the level also reports
                        // unlocked.
                        if (level.IsInitiallyUnlocked)
                        {
                            checkpoint.IsUnLocked = true;
                            checkpoint.SetProgress(0);
                        } 

                        if (level.IsUnlocked)
                        {
                            checkpoint.IsUnLocked = true;

                            if (level.ChallengesCount > 0)
                            {
                                // Progress is the completed fraction, e.g. 3 of 4 challenges gives
                                // 0.75; a level with no challenges takes the branch below.
                                float percent = (float)level.ChallengesCompleted / (float)level.ChallengesCount;
                                checkpoint.SetProgress(percent);
                            }
                            else
                            {
                                checkpoint.SetProgress(100);
                            }
                        }
                        checkpoint.PopulateCheckPoint();
                    }
                }

                // Deactivate all checkpoints for now
                foreach (LevelCheckPoint eachCheckpoint in levelCheckpoints)
                {
                    // All checkpoints start hidden and are shown again below only for zones that
                    // are both unlocked and playable; locked zones get theirs back in UnlockZone
                    // or OnZoneUnlockConfirmation.
                    eachCheckpoint.gameObject.active = false;
                }

                if (!zone.IsUnlocked || !zone.IsPlayable)
                {
                    popup.gameObject.SetActive(true); // Unlock Zone popup
                    popup.PopulateWorldLockPopup(zone);

                    if (zone.IsRecentlyUnlocked)
                    {
                        // Storing this index makes PopulateScreen scroll the map straight to the
                        // newly unlocked zone.
                        LocalStorage.Instance.SetInt(CURRENT_ZONE_KEY, i);
                    }
                    // Locked zones are drawn at half opacity until an unlock restores 1.
                    SetAlphaOfIsLandsinZone(zoneObj, 0.5f);
                }
                else
                {
                    // Its a valid zone, so hide the lockpopup and activate the checkpoints
                    if (popup)
                    {
                        popup.gameObject.SetActive(false); // Unlock Popup
                    }

                    foreach (LevelCheckPoint eachCheckpoint in levelCheckpoints)
                    {
                        eachCheckpoint.gameObject.active = true;
                    }
                }
            }
        }
        // The grid stays inactive while zones are configured and is reactivated at the start of
        // PopulateScreen.
        m_MainGrid.gameObject.SetActive(false);

        DailyReward dailyReward = DailyRewardManager.GetDailyReward();
        if (dailyReward != null)
        {
            // Set before PopulateScreen so the low energy and gift popups, the ad check and the
            // rate-us check all stand down while the reward is open.
            _IsShowingAPopup = true;
            ShowDailyRewardsPopup(dailyReward);
        }
        PopulateScreen();

        // Listeners are attached after a half-second delay, so taps on these buttons have no
        // effect before then; AddEventListeners cancels the pending invoke itself.
        Invoke("AddEventListeners", 0.5f);

        if (!_IsShowingAPopup && Settings.IsAdEnabled && Settings.IsShowAd && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Util.Log("***** Show Ad - " + Settings.AdProvider);
            // Clearing the flag stops this branch from passing again on later visits until
            // something sets IsShowAd back to true.
            Settings.IsShowAd = false;
        }

        if (GameManager.Instance.Facebook.IsLoggedIn)
        {
            SocialManager.GetFriendsInZones(OnFacebookFriendFetchedForZones);
        }

        // Asks for a rating only on every RateUsFrequency-th race, e.g. with frequency 5 at race
        // counts 5, 10 and 15; a frequency of 0 disables it and avoids the modulo by zero.
        if (!_IsShowingAPopup && !Settings.IsRated && Settings.RateUsFrequency > 0 && Settings.RaceCount > 0 && Settings.RaceCount % Settings.RateUsFrequency == 0)
        {
            Util.Log("Show RateUs popup");
            GameObject rateUsPrefab = (GameObject)Resources.Load("Prefabs/RateUsPrefab");
            GameObject rateUsPopup = (GameObject)Instantiate(rateUsPrefab, rateUsPrefab.transform.localPosition, Quaternion.identity);
            rateUsPopup.transform.parent = gameObject.transform;
            rateUsPopup.transform.localScale = new Vector3(1, 1, 1);
            rateUsPopup.transform.localPosition = new Vector3(0f, 0f, -250f);
        }

        SocialManager.SyncAll((bool status) => { });
        // Removing before adding leaves "viaScene" holding only "Map", which the gem shortfall
        // events read as their VIA value.
        SceneManager.SceneAttributes.Remove("viaScene");
        SceneManager.SceneAttributes.Add("viaScene", "Map");

        m_hud.Refresh();

        // Runs last so its counter advances exactly once per map visit.
        CheckAndShowChangeCharacterMessage();

        GameManager.Instance.StartMenuMusic();
    }

    IEnumerator ShowAdConfirmationPopup(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The callback receives the tapped button's label, so only the "Yes" label starts the ad,
        // after a further half second.
        Etcetera.ShowAlert(string.Empty, "Watch a video to earn 100 Coins.", "Yes", "No", (string buttonName) =>
           {
               if (buttonName == "Yes")
               {
                   StartCoroutine(ShowAdColonyAd(0.5f));
               }
           });
    }

    IEnumerator ShowAdColonyAd(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The coin reward is granted only when the callback reports success; on failure nothing
        // but a log happens.
        JuneAdColony.getInstance().PlayV4VCAd(false, false, (bool isSuccess) =>
            {
                if (isSuccess)
                {
                    Util.Log(" is Success ");
                    Etcetera.ShowAlert(string.Empty, "Thanks for watching the sponsored video. You earned 100 Coins.", "OK");
                    PlayerProfile.Coins += 100;
                    RefreshHud();
                }
                else
                {
                    Util.Log(" is Failed ");
                }
            });
    }

    /// <summary>
    /// Tracks two pending install checks. A timer set elsewhere counts down by frame time until the
    /// target app is detected, which zeroes it early. Once the timer reaches 0 the tap flag is
    /// cleared and an install event is logged only if the app is present. For example, a 5 second
    /// timer with no install clears the flag after about 5 seconds without an event.
    /// </summary>
    void Update()
    {
        if (Settings.fTappedOnInstallButtonTimerOfDVall > 0f)
        {
            if (GameManager.Instance.IsDragonValeInstalled)
            {
                Settings.fTappedOnInstallButtonTimerOfDVall = 0f;
            }
            else
            {
                Settings.fTappedOnInstallButtonTimerOfDVall -= Time.deltaTime;
            }
            Util.Log("[*** NINJUMP CLASSIC ***] Settings.fTappedOnInstallButtonTimerOfDVall : " + Settings.fTappedOnInstallButtonTimerOfDVall);
        }
        if (Settings.IsTappedOnInstallButtonOfDVall && Settings.fTappedOnInstallButtonTimerOfDVall <= 0f)
        {
            Util.Log("[*** NINJUMP CLASSIC ***] IsTappedOnInstallButtonOfDVall : TRUE ");
            if (GameManager.Instance.IsDragonValeInstalled)
            {
                Util.Log("[*** NINJUMP CLASSIC ***] IsDragonValeInstalled : TRUE ");
                GameEvents.LogEvent("DVAppInstalled", new Dictionary<string, string> { { "VIA", (Constants.adType == Constants.AdType.HatchAd) ? "Hatch" : "Race" } });
            }
            // Clearing the flag ends the check, so the event is logged at most once per tap.
            Settings.IsTappedOnInstallButtonOfDVall = false;
        }



        if (Settings.fTappedOnInstallButtonTimerOfNJDash > 0f)
        {
            if (GameManager.Instance.IsNinJumpDashInstalled)
            {
                Settings.fTappedOnInstallButtonTimerOfNJDash = 0f;
            }
            else
            {
                Settings.fTappedOnInstallButtonTimerOfNJDash -= Time.deltaTime;
            }
            Util.Log("[*** NINJUMP CLASSIC ***] Settings.fTappedOnInstallButtonTimerOfNJDash : " + Settings.fTappedOnInstallButtonTimerOfNJDash);
        }
        if (Settings.IsTappedOnInstallButtonOfNJDash && Settings.fTappedOnInstallButtonTimerOfNJDash <= 0f)
        {
            Util.Log("[*** NINJUMP CLASSIC ***] IsTappedOnInstallButtonOfNJDash : TRUE ");
            if (GameManager.Instance.IsNinJumpDashInstalled)
            {
                Util.Log("[*** NINJUMP CLASSIC ***] IsNinJumpDashInstalled : TRUE ");
                GameEvents.LogEvent("DVAppInstalled", new Dictionary<string, string> { { "VIA", (Constants.adType == Constants.AdType.HatchAd) ? "Hatch" : "Race" } });
            }
            Settings.IsTappedOnInstallButtonOfNJDash = false;

        }

        //Check if Ninjump Ad Character Button must be shown
        if (shouldShowNinjumpAdCharacter)
        {
            m_NinJumpAdButton.SetActive(true);
        }
        else
        {
            m_NinJumpAdButton.SetActive(false);
        }
    }

    void OnLeaderboardClick(GameObject go)
    {
    }
    void OnNinjumpAdClick(GameObject go)
    {
    }

    /// <summary>
    /// Attached once from Start's delayed invoke; calling it again would add each handler a second
    /// time, since these use +=.
    /// </summary>
    void AddEventListeners()
    {
        CancelInvoke("AddEventListeners");
        UIEventListener.Get(m_BackButton).onClick += this.OnBackButtonClicked;
        UIEventListener.Get(m_NextButton).onClick += this.NextOnTap;
        UIEventListener.Get(m_PrevButton).onClick += this.PrevOnTap;
        UIEventListener.Get(m_RaceLockPopupCloseButton).onClick += this.CloseRaceLockPopup;
        UIEventListener.Get(m_UnlockRaceButton).onClick += this.UnlockRaceUsingGemsOnTap;
        UIEventListener.Get(m_EnergyButton).onClick += this.EnergyBarOnTap;
        UIEventListener.Get(m_LeaderboardButton).onClick += this.OnLeaderboardClick;
        UIEventListener.Get(m_NinJumpAdButton).onClick += this.OnNinjumpAdClick;
        ShowOfferButtonIfAvailable();


    }


    void PopulateScreen()
    {
        // Only the x and y of the background scale matter; z is fixed at 1.
        m_ScreenSize = new Vector3(m_BackgroundTexture.transform.localScale.x, m_BackgroundTexture.transform.localScale.y, 1);
        m_MainGrid.gameObject.SetActive(true);
        // After each drag the grid snaps to a page and the current index is recomputed in
        // DragFinished.
        m_DragablePanel.onDragFinished += this.DragFinished;
        m_fHueValue = 0.5f;
        m_fCurrentHueValue = 0.5f;
        m_MainGrid.GetComponent<UIGrid>().cellWidth = m_ScreenSize.x;
        m_MainGrid.GetComponent<UIGrid>().cellHeight = m_ScreenSize.y;
        m_MainGrid.GetComponent<UIGrid>().repositionNow = true;
        // With no stored value yet the first zone's index is expected, so a new player starts on
        // the first page.
        m_iCurrentZoneIndex = LocalStorage.Instance.GetInt(CURRENT_ZONE_KEY);
        // The scroll is delayed so the grid can apply repositionNow before CenterOn runs;
        // ScrollMapToCurrentIndex cancels this invoke if a tap gets there first.
        Invoke("ScrollMapToCurrentIndex", 0.1f);

        if (!_IsShowingAPopup)
        {
            // "lowEnergy" is left by an earlier scene. It is consumed here so the popup opens
            // once, with "viaEnergy" set to "GameReplay" for that popup.
            if (SceneManager.SceneAttributes.ContainsKey("lowEnergy"))
            {
                SceneManager.SceneAttributes.Remove("lowEnergy");
                SceneManager.SceneAttributes.Remove("viaEnergy");
                SceneManager.SceneAttributes.Add("viaEnergy", "GameReplay");
                m_LowEnergyPopup.Refresh();
                m_LowEnergyPopup.gameObject.SetActive(true);
            }
            else if (GameManager.Instance.Facebook.IsLoggedIn)
            {
                // Gifts are fetched only when the low energy popup is not shown; the result
                // arrives in GiftsAvailabelForPlayer.
                SocialManager.GetGiftsToShow(GiftsAvailabelForPlayer);
            }
        }
    }


    /// <summary>
    /// Finishes a zone unlock: it shows the zone's level checkpoints, restores full island opacity,
    /// refreshes the HUD, plays the unlock sound, shows the unlock award if it is not yet redeemed,
    /// refreshes the offer button and records the achievement. The popup is stored so award
    /// callbacks can find the zone later.
    /// </summary>
    void UnlockZone(GameObject zoneLockPopup)
    {
        m_SelectedUnLockZonePopup = zoneLockPopup;
        WorldLockPopupScript popup = zoneLockPopup.GetComponent<WorldLockPopupScript>();
        foreach (LevelInfo level in popup.m_ZoneInfo.Levels)
        {
            if (level.CheckpointGameObject != null)
            {
                level.CheckpointGameObject.SetActive(true);
            }
        }
        // Increase alpha back to original
        SetAlphaOfIsLandsinZone(popup.m_ZoneGameObject, 1f);
        m_hud.Refresh();

        PlaySound(m_UnlockZoneSound);

        if (!popup.m_ZoneInfo.IsUnlockAwardRedeemed)
        {
            ShowAwardsFor(popup.m_ZoneInfo);
        }

        ShowOfferButtonIfAvailable();
        AchievementManager.SetZoneUnlockAchievement(popup.m_ZoneInfo.Number);
    }

    void UnlockZoneUsingGems(GameObject zoneLockPopup)
    {
        m_SelectedUnLockZonePopup = zoneLockPopup;
        WorldLockPopupScript popup = zoneLockPopup.GetComponent<WorldLockPopupScript>();

        // Shortfall example: 20 gems required with 12 held asks for 8 more, and the OK tap goes to
        // OnGemsPurchaseConfirm, which reads the zone from the popup stored above.
        if (popup.m_ZoneInfo.GemsRequiredToUnlock > PlayerProfile.CurrentGems)
        {
            m_Popup.m_sOkFunctionName = "OnGemsPurchaseConfirm";
            m_Popup.Show(string.Format("Out of gems.\n\nYou need to purchase {0} more gems.", popup.m_ZoneInfo.GemsRequiredToUnlock - PlayerProfile.CurrentGems), PopUpType.StandardPopup, "Get Gems");
            GameEvents.LogEvent("Store-InsufficientGems-Tap", new Dictionary<string, string> { { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }, { "ET", "Gems" }, { "EN", (popup.m_ZoneInfo.GemsRequiredToUnlock - PlayerProfile.CurrentGems).ToString() } });
            return;
        }

        m_Popup.m_sOkFunctionName = "OnZoneUnlockConfirmation";
        // On OK, OnZoneUnlockConfirmation performs the unlock; the flag set next marks it as a gem
        // unlock for the sound choice.
        m_Popup.Show("Are you sure you want to unlock this zone using gems?", PopUpType.GemsPurchasePopup, popup.m_ZoneInfo.GemsRequiredToUnlock.ToString());
        _IsUnlockWithGems = true;
    }

    /// <summary>
    /// Handles the race lock popup's unlock button for the level stored by OnLevelSelect. With too
    /// few gems it opens the shortfall popup; otherwise it spends gems through LevelManager,
    /// unlocks the checkpoint, redraws it and refreshes the HUD.
    /// </summary>
    void UnlockRaceUsingGemsOnTap(GameObject go)
    {
        m_RaceLockedPopup.SetActive(false);

        if (PlayerProfile.CurrentGems < m_SelectedLevel.m_LevelInfo.GemsToUnlock)
        {
            // The gems are short for this race, not for a zone.
            m_SelectedUnLockZonePopup = null;
            m_Popup.m_sOkFunctionName = "OnGemsPurchaseConfirm";
            m_Popup.Show(string.Format("Out of gems.\n\nYou need to purchase {0} more gems.", m_SelectedLevel.m_LevelInfo.GemsToUnlock - PlayerProfile.CurrentGems), PopUpType.StandardPopup, "Get Gems");
            GameEvents.LogEvent("Store-InsufficientGems-Tap", new Dictionary<string, string> { { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }, { "ET", "Gems" }, { "EN", (m_SelectedLevel.m_LevelInfo.GemsToUnlock - PlayerProfile.CurrentGems).ToString() } });
            return;
        }

        LevelManager.UnLockLevelUsingGems(m_SelectedLevel.m_LevelInfo);
        m_SelectedLevel.IsUnLocked = true;
        m_SelectedLevel.PopulateCheckPoint();
        m_hud.Refresh();

        PlaySound(m_UnlockWithGemsSound);
    }

    void OnEnable()
    {
        m_BackButton.SetActive(true);
    }

    void OnDisable()
    {
        // The back button is shown only while this screen's object is enabled.
        m_BackButton.SetActive(false);
        m_DonePopulating = false;
    }

    /// <summary>
    /// Coroutine started per level tap. The checks run in order: pending character upgrade, then
    /// zero energy, then locked level. A playable level disables touches, records the level on
    /// GameManager, plays the energy drop animation and pushes the challenge scene 0.3 seconds
    /// later.
    /// </summary>
    IEnumerator OnLevelSelect(LevelCheckPoint levelCheckPoint)
    {
        if (isTouchDisabled)
        {
            yield break;
        }
        m_SelectedLevel = levelCheckPoint;

        // The upgrade popup opens when the character is below the zone's minimum level and the
        // popup has not been marked shown for that zone.
        if (levelCheckPoint.m_LevelInfo.Zone.MinimumCharacterLevel > PlayerProfile.CurrentCharacter.CurrentLevel && !levelCheckPoint.m_LevelInfo.Zone.CharacterUpgradeShown)
        {
            // Don't show character upgrade popup twice after zone 6. After that there are no gems, the user can't join friends
            // and RewardCategory.CharacterLevelUp will not appear in challenge reward pop up.
            if (levelCheckPoint.m_LevelInfo.Zone.Number < 7)
            {
                levelCheckPoint.m_LevelInfo.Zone.CharacterUpgradeShown = true;
            }

            // Display popup
            GameObject characterUpgradePrefab = (GameObject)Resources.Load("Prefabs/CharacterUpgradePopup");
            GameObject popup = (GameObject)Instantiate(characterUpgradePrefab, (new Vector3(0, 0, -20)), Quaternion.identity);

            popup.transform.parent = gameObject.transform;
            popup.transform.localPosition = new Vector3(0f, 0f, 0f);
            popup.transform.localScale = new Vector3(1f, 1f, 1f);
            popup.AddComponent<UIPanel>().depth = 15;
            popup.GetComponent<CharacterUpgradePopupScript>().ShowPopupForLevel(levelCheckPoint.m_LevelInfo);
        }
        else
        {
            // Energy is checked only after the upgrade check, so an under-levelled character sees
            // the upgrade popup even with no energy.
            if (PlayerProfile.CurrentEnergyPoints <= 0)
            {
                SceneManager.SceneAttributes.Remove("viaEnergy");
                SceneManager.SceneAttributes.Add("viaEnergy", "Tap a Level");
                ShowLowEnergyPopup();
                yield break;
            }
            if (levelCheckPoint.m_LevelInfo.IsUnlocked)
            {
				isTouchDisabled = true;
                GameManager.Instance.m_CurrentGamePlayLevelNumber = levelCheckPoint.m_LevelInfo.LevelNumber;
                GameManager.Instance.m_CurrentLevel = levelCheckPoint.m_LevelInfo;
                m_hud.m_energyBar.ShowEnergyDropAnimation();
                yield return new WaitForSeconds(.3f);
				SceneManager.PushScene("ChallengeScene", false);
            }
            else
            {
                m_UnlockRaceGemsCount.text = string.Format("{0}", m_SelectedLevel.m_LevelInfo.GemsToUnlock);
                // Singular only for a cost of exactly 1 or less, e.g. 1 gives "Gem" and 3 gives
                // "Gems".
                m_UnlockRaceGemsText.text = (m_SelectedLevel.m_LevelInfo.GemsToUnlock > 1) ? "Gems" : "Gem";
                m_RaceLockedPopup.SetActive(true);
            }
        }
    }

    void CloseRaceLockPopup(GameObject go)
    {
        m_RaceLockedPopup.SetActive(false);
    }

    void OnBackButtonClicked(GameObject go)
    {
        if (isTouchDisabled)
        {
            return;
        }

        // Leaves only when the zone panel is visible; resetting the stored index makes the next
        // visit open on the first zone.
        if (m_ZonePanel.activeInHierarchy)
        {
            // Reset zone's index
            LocalStorage.Instance.SetInt(CURRENT_ZONE_KEY, 0);
            GameManager.Instance.ChangeGameState(GameState.Menu);
            SceneManager.PopScene(false);
        }
    }

    /// <summary>
    /// Finds the first zone object whose name, minus its first character, equals worldName. It
    /// swaps that zone's first child sprite to the locked island sprite and resizes it to the
    /// sprite's atlas width and height.
    /// </summary>
    void DeactivateWorld(string worldName)
    {
        foreach (GameObject eachZone in m_ZonesList)
        {
            if (eachZone.name.Substring(1) == worldName)
            {
                UISprite sprite = eachZone.GetComponentInChildren<UISprite>();
                sprite.spriteName = worldName + "IslandLocked";
                UISpriteData spriteData = sprite.GetAtlasSprite();
                sprite.transform.localScale = new Vector3(spriteData.width, spriteData.height, 0);
                break;
            }
        }
    }

    void ShowLowGemsPopup()
    {
        m_Popup.m_sOkFunctionName = "OnGemsPurchaseConfirm";
        m_Popup.Show("You need more gems.\n\nWould you like to buy some?", PopUpType.StandardPopup, null);
    }

    /// <summary>
    /// Builds a new low energy popup each call. Its m_Target is this object and it sits at depth 15
    /// in front of the map; setting _IsShowingAPopup also blocks the first-time unlock tutorial
    /// bookkeeping from competing with it.
    /// </summary>
    void ShowLowEnergyPopup()
    {
        _IsShowingAPopup = true;

        GameObject lowEnergyPrefab = (GameObject)Resources.Load("Prefabs/LowEnergyPopup");
        GameObject lowEnergyPopup = (GameObject)Instantiate(lowEnergyPrefab, Vector3.one, Quaternion.identity);

        lowEnergyPopup.transform.parent = gameObject.transform;
        lowEnergyPopup.transform.localPosition = new Vector3(0f, 0f, -25f);
        lowEnergyPopup.transform.localScale = Vector3.one;
        lowEnergyPopup.GetComponent<UIPanel>().depth = 15;
        lowEnergyPopup.GetComponent<EnergyPopupScript>().m_Target = gameObject;
    }

    void EnergyBarOnTap(GameObject go)
    {
        // Tagging the source before opening lets the popup report that it came from the HUD energy
        // bar.
        SceneManager.SceneAttributes.Remove("viaEnergy");
        SceneManager.SceneAttributes.Add("viaEnergy", "Tap HUD");
        ShowLowEnergyPopup();
    }

    #region  FaceBook Related
    // This func will refresh all the FB lists
    public void RefreshFacebookFriends(GameObject sender)
    {
        if (!GameManager.Instance.Facebook.IsLoggedIn)
        {
            return;
        }
        for (int i = 0; i < m_ZonesList.Count; i++)
        {
            GameObject eachZone = m_ZonesList[i];
            WorldLockPopupScript popup = eachZone.GetComponentInChildren<WorldLockPopupScript>();

            // Only zones whose lock popup is still showing display friends; unlocked zones are
            // skipped.
            if (popup != null && popup.gameObject.activeInHierarchy)
            {
                if (popup.m_ZoneInfo.Friends != null && popup.m_ZoneInfo.Friends.Count > 0) // Display friends
                {
                    popup.PopulateFriendsListForCurrentZone();
                }
                else
                {
                    // If FB is in middle of fetching and actual friends list comes as 0,
                    // Loader animation should be hidden
                    popup.m_Loader.gameObject.SetActive(false);
                    popup.m_FacebookLoginButton.gameObject.SetActive(false);
                    popup.m_NoFriendsLabel.gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Applies one alpha to every UITexture under the zone, e.g. 0.5 while locked and 1 after
    /// unlocking.
    /// </summary>
    void SetAlphaOfIsLandsinZone(GameObject zoneObj, float alpha)
    {
        UITexture[] islandTextures = zoneObj.GetComponentsInChildren<UITexture>();

        foreach (UITexture eachTexture in islandTextures)
        {
            eachTexture.alpha = alpha;
        }
    }

    /// <summary>
    /// After a drag the grid recenters on the nearest page. The centered object's zone name is
    /// mapped to its index, stored, and used to refresh the dots, the leaderboard button and the
    /// first-time unlock check.
    /// </summary>
    void DragFinished()
    {
        m_MainGrid.GetComponent<UICenterOnChild>().Recenter();
        m_CenteredObject = m_MainGrid.GetComponent<UICenterOnChild>().centeredObject;
        string zoneName = m_CenteredObject.name;
        m_iCurrentZoneIndex = GetZoneIndexForZone(zoneName);
        LocalStorage.Instance.SetInt(CURRENT_ZONE_KEY, m_iCurrentZoneIndex);
        m_bTriggerHueChange = true;
        UpdateGridPageControl();
        UpdateLeaderBoardButton();
        CheckForFirstTimeWorldUnlock();
    }

    void NextOnTap(GameObject go)
    {
        if (isTouchDisabled)
        {
            return;
        }

        // Bounded to the last zone object; e.g. with 6 objects, index 5 ignores Next.
        if (m_iCurrentZoneIndex >= m_ZonesList.Count - 1)
        {
            return;
        }

        m_iCurrentZoneIndex++;
        LocalStorage.Instance.SetInt(CURRENT_ZONE_KEY, m_iCurrentZoneIndex);
        ScrollMapToCurrentIndex();
    }

    void PrevOnTap(GameObject go)
    {
        if (isTouchDisabled)
        {
            return;
        }

        if (m_iCurrentZoneIndex <= 0)
        {
            return;
        }

        m_iCurrentZoneIndex--;
        LocalStorage.Instance.SetInt(CURRENT_ZONE_KEY, m_iCurrentZoneIndex);
        ScrollMapToCurrentIndex();

        if (shouldShowNinjumpAdCharacter)
        {
            m_NinJumpAdButton.SetActive(true);
        }

        Util.Log("Prev button tap: Free Character button is active");
    }

    // This function will enforce the map to this object's zone
    void ScrollMapToCurrentIndex()
    {
        CancelInvoke("ScrollMapToCurrentIndex");
        GameObject zoneObj = m_ZonesList[m_iCurrentZoneIndex];
        m_MainGrid.GetComponent<UICenterOnChild>().CenterOn(zoneObj.transform);
        UpdateGridPageControl();
        UpdateLeaderBoardButton();
        CheckForFirstTimeWorldUnlock();
    }

    void UpdateLeaderBoardButton()
    {
        // Only the first 7 zones show a leaderboard button, labelled with the 1-based number, e.g.
        // index 0 shows "1" and index 6 shows "7".
        if (m_iCurrentZoneIndex < 7)
        {
            m_LeaderboardButton.SetActive(true);
            UILabel zoneNumber = m_LeaderboardButton.GetComponentInChildren<UILabel>();
            zoneNumber.text = string.Format("{0}", m_iCurrentZoneIndex + 1);
        }
        else
        {
            m_LeaderboardButton.SetActive(false);
        }
    }

    void UpdateGridPageControl()
    {
        for (int i = 0; i < m_RadioButtons.Count; i++)
        {
            if (i == m_iCurrentZoneIndex)
            {
                m_RadioButtons[i].spriteName = "RadioSelect";
            }
            else
            {
                m_RadioButtons[i].spriteName = "Radio";
            }
        }

        // At the last page the Next button and the ad button are hidden; e.g. with 6 zone objects,
        // index 5 hides Next.
        if (m_iCurrentZoneIndex >= m_ZonesList.Count - 1)
        {
            m_NinJumpAdButton.SetActive(false);
            Util.Log("Next button tap: Free Character button is INactive");
            m_NextButton.active = false;
        }
        else
        {
            m_NextButton.active = true;
            if (shouldShowNinjumpAdCharacter)
            {
                m_NinJumpAdButton.SetActive(true);
            }
        }

        Util.Log("Current Zone Index: " + m_iCurrentZoneIndex);

        // The Prev button is hidden on the first page.
        if (m_iCurrentZoneIndex <= 0)
        {
            m_PrevButton.active = false;
        }
        else
        {
            m_PrevButton.active = true;
        }
    }

    /// <summary>
    /// Returns the position of the first zone in ZoneManager.AllZones with this name. When none
    /// match it returns the number of zones, e.g. 8 for an eight-zone list.
    /// </summary>
    int GetZoneIndexForZone(string zoneName)
    {
        int index = 0;

        foreach (ZoneInfo eachZoneInfo in ZoneManager.AllZones)
        {
            if (eachZoneInfo.Name == zoneName)
            {
                return index;
            }
            index++;
        }

        return index;
    }

    void CheckForFirstTimeWorldUnlock()
    {
        // Once the stored flag is true this check never runs again.
        bool isAlreadyPerformed = LocalStorage.Instance.GetBool("is_firsttime_world_unlock_done");

        if (isAlreadyPerformed)
        {
            return;
        }
        GameObject zoneObj = m_ZonesList[m_iCurrentZoneIndex];
        string zoneName = zoneObj.name;

        // Reacts only when the centered zone object is named "Zone2", i.e. the zone named that in
        // ZoneManager after Start renamed the objects.
        if (zoneName == "Zone2")
        {
            WorldLockPopupScript popup = m_ZonesList[m_iCurrentZoneIndex].GetComponentInChildren<WorldLockPopupScript>();

            if (popup)
            {
                _IsShowingAPopup = true;
                // Stored so the later unlock callbacks act on this zone's popup.
                m_SelectedUnLockZonePopup = popup.gameObject;
                popup.ShowFirstTimeUnlockTutorial();
            }
        }
    }

    #region Daily Rewards and Level Card Reward
    /// <summary>
    /// Instantiates the daily reward popup in front of the map with this object as its target;
    /// OnDailyRewardPopupClose refreshes the HUD afterwards.
    /// </summary>
    void ShowDailyRewardsPopup(DailyReward reward)
    {
        GameObject rewardPrefab = (GameObject)Resources.Load("Prefabs/DailyAwardsPopup");
        GameObject rewardPopup = (GameObject)Instantiate(rewardPrefab, Vector3.one, Quaternion.identity);
        rewardPopup.transform.parent = gameObject.transform;
        rewardPopup.transform.localPosition = new Vector3(0f, 0f, -20f);
        rewardPopup.transform.localScale = Vector3.one;
        rewardPopup.GetComponent<DailyRewardsPopupScript>().m_Target = gameObject;
        rewardPopup.GetComponent<DailyRewardsPopupScript>().ShowReward(reward);
    }

    void OnDailyRewardPopupClose()
    {
        m_hud.Refresh();
    }

    /// <summary>
    /// Places the coin award popup at z -200 and depth 15, in front of the other map popups, and
    /// hands it this object as target and the zone whose award to show.
    /// </summary>
    void ShowAwardsFor(ZoneInfo zoneInfo)
    {
        GameObject rewardPrefab = (GameObject)Resources.Load("Prefabs/CoinsRewardPopup");
        GameObject rewardPopup = (GameObject)Instantiate(rewardPrefab, Vector3.one, Quaternion.identity);
        rewardPopup.transform.parent = gameObject.transform;
        rewardPopup.transform.localPosition = new Vector3(0f, 0f, -200f);

        rewardPopup.GetComponent<UIPanel>().depth = 15;
        rewardPopup.transform.localScale = Vector3.one;
        rewardPopup.GetComponent<CoinsAwardPopup>().m_Target = gameObject;
        rewardPopup.GetComponent<CoinsAwardPopup>().ShowAwardForZone(zoneInfo);
    }
    #endregion

    void ShowOfferPopup(GameObject go)
    {
        GameObject offerPrefab = (GameObject)Resources.Load("Prefabs/OfferPopup");

        GameObject offerPopup = (GameObject)Instantiate(offerPrefab, Vector3.one, Quaternion.identity);

        offerPopup.transform.parent = gameObject.transform;
        offerPopup.transform.localPosition = new Vector3(0f, 0f, -25);
        offerPopup.GetComponent<UIPanel>().depth = 15;
        offerPopup.transform.localScale = Vector3.one;
        offerPopup.GetComponent<OfferPopupScript>().m_Target = this;
        offerPopup.GetComponent<OfferPopupScript>().ShowOffer();
        GameEvents.LogEvent("Offer-Button-Tap");
    }

    /// <summary>
    /// Hides the button first so it stays hidden when no offer applies, including a local friend
    /// offer for a player already logged in.
    /// </summary>
    void ShowOfferButtonIfAvailable()
    {
        m_OfferButton.SetActive(false);

        if (OfferManager.IsOfferPresent)
        {
            OfferItem validOffer = OfferManager.ValidOffer;

            if (validOffer.Type == OfferType.FBFriendLocal && GameManager.Instance.Facebook.IsLoggedIn)
            {
                return;
            }

            m_OfferButton.SetActive(true);
            // Removing before adding keeps a single click handler, since this runs from
            // AddEventListeners and again after each zone unlock.
            UIEventListener.Get(m_OfferButton).onClick -= this.ShowOfferPopup;
            UIEventListener.Get(m_OfferButton).onClick += this.ShowOfferPopup;
        }
    }
    
    /// <summary>
    /// Shows the change character message on every fifth visit or right after a character challenge
    /// completes. The counter is read before it is incremented, so with a stored 0 the message
    /// shows and 1 is saved; it shows again at stored 5, 10 and so on.
    /// </summary>
    void CheckAndShowChangeCharacterMessage() 
    {
        int changeCharacterMessageFreq = LocalStorage.Instance.GetInt("changeCharacterMessageFreq");
        bool isCharacterChallengeJustCompleted = LocalStorage.Instance.GetBool("CharacterChallengeJUSTCompleted");
        
        if (changeCharacterMessageFreq % 5 == 0 || isCharacterChallengeJustCompleted)
        {
            if (isCharacterChallengeJustCompleted)
            {
                m_NinJumpAdButton.SetActive(false);
            }
            
            m_ChangeCharacterMessage.SetActive(true);
            m_hud.m_AddButton.GetComponent<TweenScale>().enabled = true;
        }

        LocalStorage.Instance.SetInt("changeCharacterMessageFreq", changeCharacterMessageFreq + 1);
    }

    /// <summary>
    /// Redeems the unlock award of the zone stored in m_SelectedUnLockZonePopup, so that field must
    /// have been set by an unlock path first.
    /// </summary>
    void OnAwardCollectConfirmation()
    {
        WorldLockPopupScript popup = m_SelectedUnLockZonePopup.GetComponent<WorldLockPopupScript>();
        popup.m_ZoneInfo.RedeemUnlockAward();

        // Refresh gems
        m_hud.Refresh();
        // The cancel button is re-enabled before closing so the shared popup shows it again next
        // time.
        m_Popup.m_CancelButton.SetActive(true);
        OnPopupCancel();
    }

    /// <summary>
    /// Default cancel target set in Start and restored by OnMigrationCancel; besides closing, it
    /// drops any pending gem unlock mark.
    /// </summary>
    void OnPopupCancel()
    {
        m_Popup.Close();
        _IsUnlockWithGems = false;
    }

    void OnGemsPurchaseConfirm()
    {
        // Switches to the menu state and pushes the store; the shared popup is closed before the
        // scene change is logged.
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("StoreInAppItemsScene",true);
        OnPopupCancel();
        // The zone is read from the last stored unlock popup, which only the zone unlock paths
        // set; the locked race path clears it and its level is read instead.
        int gemsRequired = m_SelectedUnLockZonePopup != null ? m_SelectedUnLockZonePopup.GetComponent<WorldLockPopupScript>().m_ZoneInfo.GemsRequiredToUnlock : m_SelectedLevel.m_LevelInfo.GemsToUnlock;
        GameEvents.LogEvent("Store-InsufficientGems-Buy", new Dictionary<string, string> { { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }, { "ET", "Gems" }, { "EN", gemsRequired.ToString() } });
    }

    /// <summary>
    /// Runs after OK on the gem unlock confirmation. It unlocks the stored zone at once, then
    /// reopens every zone except "Zone1" whose lock popup is still active and whose number is at or
    /// below the unlocked one. For example, unlocking zone 4 by gems while zones 3 and 4 are locked
    /// reopens both: zone 3 plays the gem sound and clears the mark, and zone 4 plays the normal
    /// unlock sound.
    /// </summary>
    void OnZoneUnlockConfirmation()
    {
        WorldLockPopupScript popup = m_SelectedUnLockZonePopup.GetComponent<WorldLockPopupScript>();
        popup.m_ZoneInfo.UnlockImmediately();

        // Reset all gameobjects in zones with higher number also
        for (int index = 0; index < m_ZonesList.Count; index++)
        {
            GameObject zoneObj = m_ZonesList[index];

            if (zoneObj.name == "Zone1")
            {
                continue;
            }
            WorldLockPopupScript nextPopup = zoneObj.GetComponentInChildren<WorldLockPopupScript>();

            if (nextPopup != null && nextPopup.gameObject.activeInHierarchy && nextPopup.m_ZoneInfo.Number <= popup.m_ZoneInfo.Number)
            {
                foreach (LevelInfo level in nextPopup.m_ZoneInfo.Levels)
                {
                    if (level.CheckpointGameObject != null)
                    {
                        level.CheckpointGameObject.SetActive(true);
                    }
                }
                SetAlphaOfIsLandsinZone(nextPopup.m_ZoneGameObject, 1f);
                nextPopup.ClosePopup();
                
                if (_IsUnlockWithGems)
                {
                    PlaySound(m_UnlockWithGemsSound);
                    _IsUnlockWithGems = false;
                }
                else 
                {
                    PlaySound(m_UnlockZoneSound);
                }
            }
        }
        // The HUD refresh follows the unlock so the spent gems appear before the award popup
        // opens.
        m_hud.Refresh();
        OnPopupCancel();

        if (!popup.m_ZoneInfo.IsUnlockAwardRedeemed)
        {
            ShowAwardsFor(popup.m_ZoneInfo);
        }

        // Display Offer button if available
        // This function need to called after the gems was deducted
        ShowOfferButtonIfAvailable();
        AchievementManager.SetZoneUnlockAchievement(popup.m_ZoneInfo.Number);
        // Logged with the zone number filled into the event name and the gem cost as the amount.
        GameEvents.LogEvent("Map-Z{0}-FinishNow-Gems", popup.m_ZoneInfo.Number.ToString(), new Dictionary<string, string> { { "ET", "Gems" }, { "EN", popup.m_ZoneInfo.GemsRequiredToUnlock.ToString() } });
        GameEvents.LogEvent("GemsUseNow", new Dictionary<string, string> { { "ET", "Gems" }, { "EN", popup.m_ZoneInfo.GemsRequiredToUnlock.ToString() } });
    }
    #region Migration
    /// <summary>
    /// Opens the account migration popup beside this screen, under this object's parent, comparing
    /// local progress with the online profile. The comparison fields are filled only for a
    /// non-empty profile. The popup's OK keeps local data through OnOverrideWithLocal and its
    /// cancel takes the online data through OnOverrideWithOnline; the profile is kept for the
    /// restore.
    /// </summary>
    public void ShowPlayerProfileOverridePopup(IDictionary<string, object> profile)
    {
        m_ProfileObject = profile;
        GameObject accountMigrationPrefab = (GameObject)Resources.Load("Prefabs/AccountMigrationPopup");
        accountMigrationPopup = (GameObject)Instantiate(accountMigrationPrefab, Vector3.one, Quaternion.identity);
        accountMigrationPopup.transform.parent = gameObject.transform.parent;
        accountMigrationPopup.transform.localPosition = new Vector3(0f, 0f, -154f);
        accountMigrationPopup.transform.localScale = Vector3.one;
        AccountMigrationPopup popup = accountMigrationPopup.GetComponent<AccountMigrationPopup>();
        popup.m_ListenerObject = gameObject;
        //Online data details
        if ((m_ProfileObject != null) && m_ProfileObject.Count > 0)
        {
            popup.m_LocalZone.text = string.Format("Zone {0}", ZoneManager.CurrentZoneNumber);
            popup.m_LocalTrophies.text = PlayerProfile.CurrentTrophies.ToString();
            popup.m_LocalCoins.text = PlayerProfile.Coins.ToString();
            popup.m_LocalGems.text = PlayerProfile.CurrentGems.ToString();

            popup.m_OnlineZone.text = string.Format("Zone {0}", m_ProfileObject["current_zone"]);
            popup.m_OnlineTrophies.text = m_ProfileObject["current_trophies"].ToString();
            popup.m_OnlineCoins.text = m_ProfileObject["coins"].ToString();
            popup.m_OnlineGems.text = m_ProfileObject["current_gems"].ToString();
        }

        popup.m_sOkFunctionName = "OnOverrideWithLocal";
        popup.m_sCancelFunctionName = "OnOverrideWithOnline";
    }

    /// <summary>
    /// Destroys the migration popup and reuses the shared popup for a confirmation, with cancel
    /// routed to OnMigrationCancel instead of OnPopupCancel.
    /// </summary>
    void OnOverrideWithLocal()
    {
        accountMigrationPopup.SetActive(false);
        DestroyObject(accountMigrationPopup);
        m_Popup.m_sOkFunctionName = "OnOverrideWithLocalConfirm";
        m_Popup.m_sCancelFunctionName = "OnMigrationCancel";
        m_Popup.Show("Are you sure you want to update your online account with your local progress?", PopUpType.StandardPopup, null);
    }

    void OnOverrideWithOnline()
    {
        accountMigrationPopup.SetActive(false);
        DestroyObject(accountMigrationPopup);
        m_Popup.m_sOkFunctionName = "OnOverrideWithOnlineConfirm";
        m_Popup.m_sCancelFunctionName = "OnMigrationCancel";
        m_Popup.Show("Are you sure you want to download your online progress to your local account?", PopUpType.StandardPopup, null);
    }

    /// <summary>
    /// Both buttons are hidden while the upload runs; OnLocalSyncComplete shows the result or
    /// restores OK on failure.
    /// </summary>
    void OnOverrideWithLocalConfirm()
    {
        m_Popup.m_OkButton.SetActive(false);
        m_Popup.m_CancelButton.SetActive(false);
        m_Popup.m_Message.text = "Syncing your progress with online server\n\nSyncing...";
        SocialManager.SyncProfile(OnLocalSyncComplete);
    }

    void OnOverrideWithOnlineConfirm()
    {
        // Restores from the profile saved in ShowPlayerProfileOverridePopup. On success it returns
        // to the main menu after 0.2 seconds; on failure it shows an error whose OK runs
        // OnMigrationCancel and logs out of Facebook.
        bool status = SocialManager.RestoreProfile(m_ProfileObject);
        if (status)
        {
            m_Popup.m_OkButton.SetActive(false);
            m_Popup.m_CancelButton.SetActive(false);
            m_Popup.m_Message.text = "Progress downloaded successfully!";
            Invoke("OnSyncSuccessful", 0.2f);
        }
        else
        {
            m_Popup.m_sOkFunctionName = "OnMigrationCancel";
            m_Popup.m_OkButton.SetActive(true);
            m_Popup.Show("Oops!\nSome problem has occured while downloading your progress from server. \nPlease try again later.", PopUpType.MessagePopup, null);
            GameManager.Instance.Facebook.Logout();
        }
    }

    /// <summary>
    /// On success the message changes and the scene pops to the main menu after 0.2 seconds; on
    /// failure the OK button returns and leads to OnMigrationCancel.
    /// </summary>
    void OnLocalSyncComplete(bool status)
    {
        if (status)
        {
            m_Popup.m_Message.text = "Progress synced successfully!";
            Invoke("OnSyncSuccessful", 0.2f);
        }
        else
        {
            m_Popup.m_sOkFunctionName = "OnMigrationCancel";
            m_Popup.m_OkButton.SetActive(true);
            m_Popup.Show("Oops!\nSome problem has occured while syncing with server. \nPlease try again later.", PopUpType.MessagePopup, null);
        }
    }

    void OnSyncSuccessful()
    {
        SceneManager.PopSceneTo("MainMenu", false);
    }

    /// <summary>
    /// Puts the shared popup back to its normal state, cancel to OnPopupCancel and both buttons
    /// visible, so later flows are unaffected, then logs the player out of Facebook.
    /// </summary>
    void OnMigrationCancel()
    {
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";
        m_Popup.m_OkButton.SetActive(true);
        m_Popup.m_CancelButton.SetActive(true);
        m_Popup.Close();
        GameManager.Instance.Facebook.Logout();
    }
    #endregion

    #region Friends Gifts Popup for Asking Gifts and Accepting Gifts
    void ShowAskForHelpGiftPopup()
    {
        // Each gift popup is placed 5 lower in z than the previous one created on this screen.
        m_GiftPopupZIndex -= 5;
        GameObject giftsPopup = (GameObject)Instantiate(m_FriendsGiftPopup, Vector3.one, Quaternion.identity);
        giftsPopup.transform.parent = gameObject.transform.parent;
        giftsPopup.transform.localPosition = new Vector3(0f, 0f, m_GiftPopupZIndex);
        giftsPopup.transform.localScale = Vector3.one;
        giftsPopup.GetComponent<FriendsGiftPopupScript>().m_Target = this;
        giftsPopup.GetComponent<FriendsGiftPopupScript>().AskGiftsFromFriends();
    }

    /// <summary>
    /// Callback from SocialManager.GetGiftsToShow; a null or empty gift list opens nothing.
    /// </summary>
    void GiftsAvailabelForPlayer(GiftPopupType popupType, List<Gift> gifts)
    {
        if (gifts != null && gifts.Count > 0)
        {
            m_GiftPopupZIndex -= 5;
            GameObject giftsPopup = (GameObject)Instantiate(m_FriendsGiftPopup, Vector3.one, Quaternion.identity);
            giftsPopup.transform.parent = gameObject.transform.parent;
            giftsPopup.transform.localPosition = new Vector3(0f, 0f, m_GiftPopupZIndex);
            giftsPopup.transform.localScale = Vector3.one;
            giftsPopup.GetComponent<FriendsGiftPopupScript>().m_Target = this;
            giftsPopup.GetComponent<FriendsGiftPopupScript>().ShowAcceptGifts(popupType, gifts);
        }
    }

    /// <summary>
    /// Called by the gift popup with the accept result; the HUD is refreshed either way since
    /// accepted gifts can change the player's totals.
    /// </summary>
    public void GiftsAccepted(bool status)
    {
        if (status)
        {
            print("Gifts accepted successfully");
        }
        else
        {
            print("Gifts accept failed");
        }
        m_hud.Refresh();
    }
    #endregion

    void PlaySound(AudioClip sound)
    {
        if (GameManager.Instance.m_bSoundFXOn)
        {
            // Sounds play through the AudioSource on this object's parent, so the parent must
            // carry one.
            this.gameObject.transform.parent.GetComponent<AudioSource>().PlayOneShot(sound);
        }
    }

    /// <summary>
    /// The fetched list is not read here; RefreshFacebookFriends reads each zone's own friends list
    /// instead.
    /// </summary>
    void OnFacebookFriendFetchedForZones(List<FacebookFriend> facebookFriends)
    {
        RefreshFacebookFriends(null);
    }

    void RefreshHud()
    {
        m_hud.Refresh();
    }
}

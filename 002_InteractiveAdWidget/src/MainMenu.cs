/*
 * Runs the home menu: Start sets the menu game state and music, fills the version and player-name
 * labels, and attaches the button handlers half a second later. The Play, Friends, Store and
 * Settings handlers first call CheckIfFirstTimeRun, which opens the tutorial window and blocks the
 * action while the stored tutorial step is 0 to 3. The settings panel handles music, sound
 * effects, progress reset, support email and Facebook login, and the Play, Store and Settings
 * colliders are off while it is open. A login that finds an existing account opens a migration
 * popup. Each choice there runs through confirmation steps on the shared m_Popup, whose OK and
 * Cancel targets are set by method name before each Show.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#region [Class] MainMenu

public class MainMenu : MonoBehaviour
{

    #region Members

    public GameObject m_PlayButton;
    public GameObject m_FriendsButton;
    public GameObject m_StoreButton;
    public GameObject m_SettingsButton;
    public GameObject m_AchievementsButton;
    public float m_fBaseWidth;
    public float m_fBaseHeight;

    public UILabel m_VersionNumber;

    /// <summary>
    /// Shared confirmation popup. Its m_sOkFunctionName and m_sCancelFunctionName are set to names
    /// of methods in this class before each Show, so every flow must set the targets it needs and
    /// not rely on earlier ones.
    /// </summary>
    public PopUp m_Popup;
    public GameObject m_AccoutMigrationPopupPrefab;
    public GameObject m_SettingsGroup;

    public UILabel m_PlayerName;
    public GameObject m_SoundButton;
    public GameObject m_SoundFxButton;
    public GameObject m_ResetProgress;
    public GameObject m_EmailButton;
    public GameObject m_DoneButton;
    public FacebookLoginButton m_FacebookButton;
    public UISprite m_Loader;
    public UICamera m_Camera;
    public GameObject m_FacebookLoginLoader;
    
    /// <summary>
    /// Online profile passed to the login callback, kept so that OnOverrideWithOnlineConfirm can
    /// restore it after the player confirms.
    /// </summary>
    private IDictionary<string, object> m_ProfileObject;
    /// <summary>
    /// Migration popup instance made in ShowPlayerProfileOverridePopup and destroyed by whichever
    /// override choice is taken.
    /// </summary>
    private GameObject accountMigrationPopup;     

    #endregion

    #region Methods

    #region Events

    private void Start()
    {
        GameManager.Instance.m_GameState = GameState.Menu;
        GameManager.Instance.StartMenuMusic();
        m_VersionNumber.text = "Version " + GameManager.Instance.m_fAppVersion.ToString();
        m_PlayerName.text = PlayerProfile.PlayerName;
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";
        // Handlers are attached after a 0.5 second delay, so taps before that reach no handler.
        Invoke("AddEventListeners", 0.5f);
        m_AchievementsButton.SetActive(false);
        GameManager.Instance.CheckForceUpdate();

        // Removing the key first means the Add does not meet an existing "viaScene" entry when the
        // menu is entered again.
        SceneManager.SceneAttributes.Remove("viaScene");
        SceneManager.SceneAttributes.Add("viaScene", "Home");
        // The result is ignored here; the call only opens the tutorial if the player is still in
        // its early steps.
        CheckIfFirstTimeRun();

        AchievementManager.SetToastSettings();
        AchievementManager.EnableDebugLog(false);
        m_AchievementsButton.SetActive(true);

        // Ads are shown only past zone 2. AdShown is an empty completion callback.
        if (ZoneManager.CurrentZoneNumber > 2)
        {
            Action dfpListener = new Action(AdShown);
            AdHandler.ShowDFPAd(dfpListener); 
        }             
    }

    void AdShown()
    { }

    void AddEventListeners()
    {
        // Handlers are added with +=, so a second run would attach every handler twice.
        CancelInvoke("AddEventListeners");
        UIEventListener.Get(m_PlayButton).onClick += OnPlayClick;
        UIEventListener.Get(m_FriendsButton).onClick += OnFriendsClick;
        UIEventListener.Get(m_StoreButton).onClick += OnStoreClicked;
        UIEventListener.Get(m_SettingsButton).onClick += OnSettingsClicked;
        UIEventListener.Get(m_DoneButton).onClick += DoneClicked;
        UIEventListener.Get(m_SoundButton).onClick += SoundButtonClicked;
        UIEventListener.Get(m_SoundFxButton).onClick += SoundFXButtonClicked;
        UIEventListener.Get(m_ResetProgress).onClick += ResetClicked;
        UIEventListener.Get(m_EmailButton).onClick += EmailButtonClicked;
        UIEventListener.Get(m_FacebookButton.gameObject).onClick += FacebookButtonOnTap;
        UIEventListener.Get(m_AchievementsButton).onClick += AchievementClicked;
    }

    /// <summary>
    /// Hides the settings panel so it is not left open, switches to single player and pushes zone
    /// selection.
    /// </summary>
    void OnPlayClick(GameObject go)
    {
        if (CheckIfFirstTimeRun())
            return;

        m_SettingsGroup.SetActive(false);
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("ZoneSelectionScene", true);
        GameEvents.LogEvent("Home-Start");
    }

    /// <summary>
    /// When Facebook is not logged in, this starts a login instead of opening the scene. The loader
    /// it shows is how FacebookOnLogin knows the login came from here.
    /// </summary>
    void OnFriendsClick(GameObject go)
    {
        if (CheckIfFirstTimeRun())
            return;

        if (GameManager.Instance.Facebook.IsLoggedIn)
        {
            SceneManager.PushScene("FriendsCornerScene", false);
        }
        else
        {
            // Camera input stays off until FacebookOnLogin turns it back on, so no taps land while
            // the login is pending.
            m_Camera.useMouse = false;
            m_Camera.useTouch = false;
            m_Camera.allowMultiTouch = false;
            m_FacebookLoginLoader.SetActive(true);
            GameManager.Instance.Facebook.Login(FacebookOnLogin);
        }
        GameEvents.LogEvent("Home-Friends");
    }

    void OnStoreClicked(GameObject go)
    {
        if (CheckIfFirstTimeRun())
            return;
        SceneManager.PushScene("StoreFrontScene", false);
        GameEvents.LogEvent("Home-Shop");
    }

    void OnSubmit(string playerName)
    {
        PlayerProfile.PlayerName = playerName;
        PlayerProfile.Save();
    }

    /// <summary>
    /// Saves whatever text the name label now holds as the player name, then closes the panel.
    /// </summary>
    void DoneClicked(GameObject go)
    {
        OnSubmit(m_PlayerName.text);
        HideSettingsPopup();
    }

    /// <summary>
    /// Sets the music flag straight from the checkbox state.
    /// </summary>
    void OnCollectionClicked(bool isChecked)
    {
        if (isChecked == true)
            GameManager.Instance.m_bMusicOn = true;
        else
            GameManager.Instance.m_bMusicOn = false;
    }

    /// <summary>
    /// Sets the retain-power flag straight from the checkbox state.
    /// </summary>
    void OnRetainingClicked(bool isChecked)
    {
        if (isChecked == true)
            GameManager.Instance.m_bRetainPower = true;
        else
            GameManager.Instance.m_bRetainPower = false;
    }

    /// <summary>
    /// If not signed in, starts authentication with the two callbacks at the end of the class. The
    /// event is logged on both paths.
    /// </summary>
    void AchievementClicked(GameObject go)
    {
        if (AchievementManager.IsSignedIn())
        {
            Util.Log("Logged in");
            AchievementManager.ShowAchievements();
        }
        else
        {
            Util.Log("Not Logged in");
            AchievementManager.Authenticate(
                new Action<string>(authenticationSucceededEvent),
                new Action<string>(authenticationFailedEvent)
                );

        }
          
        GameEvents.LogEvent("Home-Achievement");
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Returns true and builds the tutorial window when the stored step is 0 to 3. For example,
    /// step 3 gives true, and step 4 or -1 gives false with no window. Step 1 also clears the owned
    /// characters and the current character.
    /// </summary>
    bool CheckIfFirstTimeRun()
    {
        int tutorialStep = LocalStorage.Instance.GetInt(FirstTimeTutorialScript.CURRENT_TUTORIAL_KEY);
        if (tutorialStep > -1 && tutorialStep <= 3)
        {
            if (tutorialStep == 1)
            {
                PlayerProfile.CharactersOwnedTuple = new Tuple<string, int>[0];
                PlayerProfile.CurrentCharacterName = string.Empty;
            }
            GameObject TutorialPrefab = (GameObject)Resources.Load("Prefabs/TutorialPrefab");
            GameObject TutorialWindow = (GameObject)Instantiate(TutorialPrefab, TutorialPrefab.transform.localPosition, Quaternion.identity);
            // The window is parented to the menu's parent, placed at local z -200 and given panel
            // depth 1.
            TutorialWindow.transform.parent = gameObject.transform.parent.transform;
            TutorialWindow.transform.localScale = new Vector3(1f, 1f, 1f);
            TutorialWindow.transform.localPosition = new Vector3(0, 0f, -200f);
            TutorialWindow.SetActive(true);
            // The tutorial script gets this menu's object as its target before
            // ShowInitialTutorials runs.
            TutorialWindow.GetComponent<FirstTimeTutorialScript>().m_Target = gameObject;
            TutorialWindow.GetComponent<FirstTimeTutorialScript>().ShowInitialTutorials();
            TutorialWindow.GetComponent<UIPanel>().depth = 1;
            return true;
        }
        return false;
    }

    void OnSettingsClicked(GameObject go)
    {
        // Returns early when the panel is already open, so its labels and state are not reset
        // again.
        if(m_SettingsGroup.activeInHierarchy == true)
        {
            return;
        }

        if (CheckIfFirstTimeRun())
            return;

        m_PlayerName.text = PlayerProfile.PlayerName;
        m_SettingsGroup.SetActive(true);
        // Only Play, Store and Settings are disabled; the Friends and Achievements buttons can
        // still be tapped. HideSettingsPopup re-enables the same three.
        m_PlayButton.collider.enabled = false;
        m_StoreButton.collider.enabled = false;
        m_SettingsButton.collider.enabled = false;
        m_SoundButton.GetComponentInChildren<UILabel>().text = GameManager.Instance.m_bMusicOn ? "On" : "Off";
        m_SoundFxButton.GetComponentInChildren<UILabel>().text = GameManager.Instance.m_bSoundFXOn ? "On" : "Off";
        // The Facebook button and loader are reset to match the current login state each time the
        // panel opens.
        m_FacebookButton.IsLoggedIn = GameManager.Instance.Facebook.IsLoggedIn;
        m_FacebookButton.IsEnabled = true;
        m_FacebookButton.ShowMessage(string.Empty);
        m_Loader.gameObject.SetActive(false);
        GameEvents.LogEvent("Home-Settings");
    }
    void SoundButtonClicked(GameObject go)
    {
        // Flips the music flag, updates the label and starts or stops the menu music to match.
        GameManager.Instance.m_bMusicOn = !GameManager.Instance.m_bMusicOn;
        m_SoundButton.GetComponentInChildren<UILabel>().text = GameManager.Instance.m_bMusicOn ? "On" : "Off";
        if (GameManager.Instance.m_bMusicOn)
            GameManager.Instance.StartMenuMusic();
        else
            GameManager.Instance.StopMenuMusic();

    }
    void SoundFXButtonClicked(GameObject go)
    {
        GameManager.Instance.m_bSoundFXOn = !GameManager.Instance.m_bSoundFXOn;
        m_SoundFxButton.GetComponentInChildren<UILabel>().text = GameManager.Instance.m_bSoundFXOn ? "On" : "Off";
    }
    void EmailButtonClicked(GameObject go)
    {
        print("NOTE: Email only works on device");
        // Sends the app version and the Facebook user id, or "NA" when the player is not logged
        // in.
        Etcetera.SendSupportRequest(GameManager.Instance.m_fAppVersion.ToString(), 
            GameManager.Instance.Facebook.IsLoggedIn?GameManager.Instance.Facebook.UserId:"NA");

        GameEvents.LogEvent("Set-EmailSupport");
    }
    void ResetClicked(GameObject go)
	{
        // The OK target must be set before Show; Cancel goes to OnPopupCancel, which Start set.
        m_Popup.m_sOkFunctionName = "OnConfirmResetClicked";
        m_Popup.Show("Are you sure you want to reset all your progress?", PopUpType.StandardPopup, null);
	}

    void OnConfirmResetClicked()
    {
        // After the factory reset, the name label and Facebook button are read again from the
        // reset state, then the popup is closed.
        GameManager.RestoreToFactoryDefaults();
        m_PlayerName.text = PlayerProfile.PlayerName;
        m_FacebookButton.IsLoggedIn = GameManager.Instance.Facebook.IsLoggedIn;
        GameEvents.LogEvent("Set-ResetProgress");
        OnPopupCancel();
    }

    void OnPopupCancel()
    {
        m_Popup.Close();
    }

    void HideSettingsPopup()
    {
        m_PlayButton.collider.enabled = true;
        m_StoreButton.collider.enabled = true;
        m_SettingsButton.collider.enabled = true;
        m_SettingsGroup.SetActive(false);
    }

    void FacebookButtonOnTap(GameObject go)
    {
        // A tap while logged in logs out at once. Otherwise it shows the loader, disables the
        // button and blocks camera input until FacebookOnLogin runs.
        if (GameManager.Instance.Facebook.IsLoggedIn)
        {
            GameManager.Instance.Facebook.Logout();
            m_FacebookButton.IsLoggedIn = false;
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.ShowMessage(string.Empty);
        }
        else
        {
            m_Loader.gameObject.SetActive(true);
            m_FacebookButton.IsEnabled = false;
            m_FacebookButton.ShowMessage("Connecting facebook...");
            GameManager.Instance.Facebook.Login(FacebookOnLogin);
            m_Camera.useMouse = false;
            m_Camera.useTouch = false;
            m_Camera.allowMultiTouch = false;
        }
    }

    /// <summary>
    /// Both login paths end here. The loaders are hidden and input is restored first, whatever the
    /// status. A status other than the three handled below gets only that cleanup.
    /// </summary>
    private void FacebookOnLogin(FacebookAuthStatus status, IDictionary<string, object> profile)
    {
        bool viaFriends = m_FacebookLoginLoader.activeInHierarchy;
        m_FacebookLoginLoader.SetActive(false);
        m_Loader.gameObject.SetActive(false);
        m_Camera.useMouse = true;
        m_Camera.useTouch = true;
        m_Camera.allowMultiTouch = true;
        
        if (status == FacebookAuthStatus.Success)
        {
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.IsLoggedIn = true;
            m_FacebookButton.ShowMessage(string.Empty);
            // The Friends tap's loader, turned off above, tells its login from a Settings one.
            if (viaFriends)
            {
                GameEvents.LogEvent("FBLogin-Connect", new Dictionary<string, string> { { "VIA", "FriendsCornerButton" } });
                SceneManager.PushScene("FriendsCornerScene", false);
            }
            else
                GameEvents.LogEvent("FBLogin-Connect", new Dictionary<string, string> { { "VIA", "Settings" } });
                
        }
        else if (status == FacebookAuthStatus.AlreadyExists)
        {
            // On a conflict, settings are closed and the local and online progress are compared in
            // the migration popup.
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.ShowMessage("Account already exists!");
            HideSettingsPopup();
            ShowPlayerProfileOverridePopup(profile);
        }
        else if (status == FacebookAuthStatus.Failed)
        {
            m_FacebookButton.IsEnabled = true;
            m_FacebookButton.ShowMessage("Failed to login! Try again");
            // The cancel event records which button started the login.
            GameEvents.LogEvent("FBLogin-Cancel", new Dictionary<string, string> { { "VIA", viaFriends ? "FriendsCornerButton" : "Settings" } });
        }
    }

    
    /// <summary>
    /// Instantiates the migration popup beside the menu. It fills local and online stats only when
    /// the profile is non-empty, so a null or empty profile leaves the prefab's labels. A non-empty
    /// profile must contain "current_zone", "current_trophies", "coins" and "current_gems", because
    /// a missing key makes the dictionary indexer throw.
    /// </summary>
    public void ShowPlayerProfileOverridePopup(IDictionary<string, object> profile)
    {
        m_ProfileObject = profile;
        accountMigrationPopup = (GameObject)Instantiate(m_AccoutMigrationPopupPrefab, Vector3.one, Quaternion.identity);
        accountMigrationPopup.transform.parent = gameObject.transform.parent;
        accountMigrationPopup.transform.localPosition = new Vector3(0,0,-154);
        accountMigrationPopup.transform.localScale = Vector3.one;
        AccountMigrationPopup popup = accountMigrationPopup.GetComponent<AccountMigrationPopup>();
        popup.m_ListenerObject = gameObject;
        if (m_ProfileObject != null && m_ProfileObject.Count > 0)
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
        // OK keeps local progress and Cancel takes the online progress.
        popup.m_sOkFunctionName = "OnOverrideWithLocal";
        popup.m_sCancelFunctionName = "OnOverrideWithOnline";
    }

    void OnOverrideWithLocal()
    { 
        // The migration popup is removed before the confirmation shows. Cancelling leads to
        // OnMigrationCancel, which logs out.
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

    void OnOverrideWithLocalConfirm()
    {
        // Both buttons are hidden while syncing so the popup cannot be dismissed mid-sync.
        // OnLocalSyncComplete receives the result.
        m_Popup.m_OkButton.SetActive(false);
        m_Popup.m_CancelButton.SetActive(false);
        m_Popup.m_Message.text = "Syncing your progress with online server\n\nSyncing...";
        SocialManager.SyncProfile(OnLocalSyncComplete);
    }

    void OnOverrideWithOnlineConfirm()
    {
        // On success the tutorial step is written twice, and the second write wins. With a name
        // and a character it ends at 5, so CheckIfFirstTimeRun no longer blocks. With only a name
        // it ends at 2, so the tutorial still opens.
        bool success = SocialManager.RestoreProfile(m_ProfileObject);       
        if(success)
        {            
            m_Popup.m_OkButton.SetActive(false);
            m_Popup.m_CancelButton.SetActive(false);
            m_Popup.m_Message.text = "Progress downloaded successfully!";
            Invoke("OnSyncSuccessful", 0.2f);
            if(!string.IsNullOrEmpty(PlayerProfile.PlayerName))
                LocalStorage.Instance.SetInt(FirstTimeTutorialScript.CURRENT_TUTORIAL_KEY, 2);
            if (!string.IsNullOrEmpty(PlayerProfile.CurrentCharacterName))
                LocalStorage.Instance.SetInt(FirstTimeTutorialScript.CURRENT_TUTORIAL_KEY, 5);
        }
        else
        {
            // On failure only OK is shown, leading to OnMigrationCancel, and the player is logged
            // out.
            m_Popup.m_sOkFunctionName = "OnMigrationCancel";
            m_Popup.m_OkButton.SetActive(true);
            m_Popup.Show("Oops!\nSome problem has occured while downloading your progress from server. \nPlease try again later.", PopUpType.MessagePopup, null); 
            GameManager.Instance.Facebook.Logout();
        }
    }

    /// <summary>
    /// Success updates the message and returns to the menu after 0.2 seconds. Failure shows an
    /// error whose OK goes to OnMigrationCancel.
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
        // Pops the scene stack back to MainMenu once the restored or synced progress is in place.
        SceneManager.PopSceneTo("MainMenu", false);
    }

    /// <summary>
    /// Resets the popup's cancel target and both buttons, which the migration flow changed, before
    /// closing it and logging out.
    /// </summary>
    void OnMigrationCancel() 
    {
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";
        m_Popup.m_OkButton.SetActive(true);
        m_Popup.m_CancelButton.SetActive(true);
        m_Popup.Close();
        GameManager.Instance.Facebook.Logout();
    }
    
    // UnifyAchievement 

    private void authenticationSucceededEvent( string user_id )
    {
        // Once authenticated, this checks which achievements were already unlocked.
        Util.Log( "authenticationSucceededEvent: " + user_id );
        AchievementManager.CheckAlreadyUnlockedAchievements();
    }

    private void authenticationFailedEvent( string error )
    {
        Util.Log( "authenticationFailedEvent: " + error );
        
        // Tells the player that authentication failed.
        Etcetera.ShowAlert( "Failed", "Could not authenticate. Please try again later.", "Ok" );
    }

    #endregion

    #endregion
}
#endregion

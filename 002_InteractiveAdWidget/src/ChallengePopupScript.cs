/*
 * Builds the pre-race screen for the current level. It fills the lobby with the local player plus
 * AI opponents, reveals the level's challenges one at a time, and shows Facebook friends' results
 * or a login prompt. Challenge rows appear through timed Invoke calls that share
 * m_ChallengeAnimationIndex, and the play button stays hidden until the last row is shown. If a
 * Facebook login finds an existing online account, a comparison popup opens and the shared m_Popup
 * then lets the player keep local or online progress; m_ProfileObject carries the online profile
 * between these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChallengePopupScript : MonoBehaviour
{
    public GameObject m_PlayButton;
    public GameObject m_BackButton;
    public UILabel m_FirstPlaceTrophy;
    public UILabel m_SecondPlaceTrophy;
    public UILabel m_ThirdPlaceTrophy;
    public UILabel m_MapName;
    public List<UIChallengeItem> m_ChallengesList;

    //Facebook
    public GameObject m_FriendsGrid;
    public FacebookLoginButton m_FacebookLoginButton;
    public GameObject m_AccoutMigrationPopupPrefab;
    public PopUp m_Popup;
    public List<FriendListItem> m_FriendsList;
    public UILabel m_NoFriendsLabel;
    public UISprite m_Loader;

    /// <summary>
    /// Level whose challenges are shown; it is also used for the friends lookup and for the level
    /// number in login events.
    /// </summary>
    private LevelInfo m_LevelInfo;
    /// <summary>
    /// Position in m_ChallengesList of the next row AnimateChallenge reveals; it is reset to 0 each
    /// time challenges are populated.
    /// </summary>
    private int m_ChallengeAnimationIndex;
    /// <summary>
    /// Online profile returned by the last Facebook login attempt. It is read later to fill the
    /// comparison popup and to restore online progress.
    /// </summary>
    private IDictionary<string, object> m_ProfileObject;

    public GameObject m_UpgradeCharacterButton;
    public UISprite m_UpgradeCharacterSprite;

    /// <summary>
    /// Comparison popup created by ShowPlayerProfileOverridePopup and destroyed once the player
    /// picks local or online progress.
    /// </summary>
    GameObject accountMigrationPopup;

    void Start()
    {
        Resources.UnloadUnusedAssets();

        UIEventListener.Get( m_PlayButton ).onClick += OnPlaySelect;
        UIEventListener.Get( m_BackButton ).onClick += OnBackSelect;
        UIEventListener.Get( m_UpgradeCharacterButton ).onClick += OnUpgradeSelect;
        UIEventListener.Get( m_FacebookLoginButton.gameObject ).onClick += OnFacebookLoginTap;

        // The shared popup reports a cancel to this object by method name, so OnPopupCancel is the
        // default cancel handler; OnMigrationCancel puts this name back after the migration flow
        // changes it.
        m_Popup.m_ListenerObject = gameObject;
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";

        m_Loader.gameObject.SetActive( false );
        // CreatePlayers turns the play button on, so it must run before
        // PopulateChallengesForLevel, which hides the button again until the challenge rows finish
        // appearing.
        CreatePlayers();

        PopulateChallengesForLevel( GameManager.Instance.m_CurrentLevel );

        // The upgrade button appears only below zone 7 and only when the zone number exceeds the
        // current character's level. For example, zone 4 with a level 3 character shows it, while
        // zone 3 with a level 3 character does not.
        if ( GameManager.Instance.m_CurrentLevel.Zone.Number < 7 && GameManager.Instance.m_CurrentLevel.Zone.Number > PlayerProfile.CurrentCharacter.CurrentLevel )
        {
                m_UpgradeCharacterButton.SetActive( true );

            m_UpgradeCharacterSprite.spriteName = PlayerProfile.CurrentCharacter.CharacterAtlas;
            m_UpgradeCharacterSprite.MakePixelPerfect();
            // Shrinks the character sprite to 60% of its pixel-perfect size, so 200 by 150 becomes
            // 120 by 90.
            Vector3 scale = m_UpgradeCharacterSprite.transform.localScale;
            scale.x *= 0.6f;
            scale.y *= 0.6f;
            m_UpgradeCharacterSprite.transform.localScale = scale;
    
            m_UpgradeCharacterButton.GetComponent<TweenPosition>().Play( true );
        }
    }

    /// <summary>
    /// Resets and refills the challenge rows, trophies and friends section for a level. It can be
    /// called again for another level because every row is cleared first.
    /// </summary>
    public void PopulateChallengesForLevel( LevelInfo levelInfo )
    {
        m_LevelInfo = levelInfo;
        m_ChallengeAnimationIndex = 0;

        m_PlayButton.SetActive( false );
        m_MapName.text = m_LevelInfo.Name;

        // TrophiesAwarded must hold at least three entries, one per podium place.
        m_FirstPlaceTrophy.text 	= m_LevelInfo.TrophiesAwarded[ 0 ].ToString();
        m_SecondPlaceTrophy.text 	= m_LevelInfo.TrophiesAwarded[ 1 ].ToString();
        m_ThirdPlaceTrophy.text 	= m_LevelInfo.TrophiesAwarded[ 2 ].ToString();

        foreach ( UIChallengeItem item in m_ChallengesList )
        {
            item.m_ChallengeText.text = string.Empty;
            item.m_AwardCount.text = string.Empty;
            item.gameObject.active = false;
        }

        try
        {
            float delay = 0.5f;

            bool challengeOpenFlag = false;
            int challengeCount = 0;

            foreach ( ChallengeInfo challengeInfo in m_LevelInfo.Challenges )
            {
                // Challenges beyond the number of UI rows are skipped rather than shown.
                if ( challengeCount >= m_ChallengesList.Count )
                    continue;

                UIChallengeItem challengeItem = m_ChallengesList[ challengeCount ];
                challengeItem.m_ChallengeText.text	= challengeInfo.Description;
                challengeItem.m_AwardCount.text	= challengeInfo.AwardValue.ToString();

                challengeItem.m_TickMark.spriteName = challengeInfo.IsCompleted ? "popup_correct" : "popup_quest";
                challengeItem.m_AwardIcon.spriteName = challengeInfo.AwardType == "GEM" ? "diamond" : "popup_trophy_price";

                challengeItem.gameObject.active = true;
                challengeCount++;

                challengeItem.gameObject.active = false;
                // Each row gets its own Invoke, 0.5 s apart. With three challenges the rows appear
                // at 0.5, 1.0 and 1.5 s, and delay ends at 2.0 s, when the play button is enabled.
                // AnimateChallenge reveals rows in list order with its own counter, so the number
                // of calls must match challengeCount.
                Invoke( "AnimateChallenge", delay );

                delay += 0.5f;
                // The flag is set when any challenge is still open; it decides
                // whether the staggered animation runs.
                if ( !challengeInfo.IsCompleted )
                    challengeOpenFlag = true;

                // Only unfinished gem challenges show their extra message text.
                if ( !challengeInfo.IsCompleted && challengeInfo.AwardType == "GEM" )
                {
                    challengeItem.m_ChallengeResponse.text = challengeInfo.Message;
                    challengeItem.m_ChallengeResponse.gameObject.SetActive( true );
                }
            }

            // When every challenge is already done, the scheduled reveals are cancelled and all
            // filled rows are shown at once, from the last filled row back to the first. The play
            // button is then available immediately.
            if ( !challengeOpenFlag )
            {
                CancelInvoke( "AnimateChallenge" );

                while ( challengeCount > 0  )
                {
                    challengeCount--;
                    UIChallengeItem challengeItem = m_ChallengesList[ challengeCount ];
                    challengeItem.gameObject.SetActive( true );
                }

                m_PlayButton.SetActive( true );
            }
            else
            {
                // Waits until after the last row's reveal, because delay was advanced past it in
                // the loop.
                Invoke( "EnablePlayButton", delay );
            }
        }
        catch ( Exception e )
        {
            // If anything in the challenge setup throws, the play button is still enabled and the
            // exception is logged.
            EnablePlayButton();
            Util.Log(e);
        }

        // Logged-in players see a loader while friends for this level are fetched; the
        // PopulateFriendsList callback hides it again.
        if ( GameManager.Instance.Facebook.IsLoggedIn )
        {
            m_FacebookLoginButton.gameObject.SetActive( false );
            m_FriendsGrid.SetActive( false );

            m_Loader.gameObject.SetActive( true );
            SocialManager.GetFriendsInLevel( m_LevelInfo, ( facebookFriends ) => this.PopulateFriendsList( facebookFriends ) );
        }
        else
        {
            m_FriendsGrid.SetActive( false );
            m_NoFriendsLabel.gameObject.SetActive( false );
            m_FacebookLoginButton.gameObject.SetActive( true );
            m_FacebookLoginButton.IsEnabled = true;
            m_FacebookLoginButton.ShowMessage( "Login to see your friends score" );
        }
    }

    /// <summary>
    /// Starts the race: it leaves this scene, resets per-race stats with a new session id, spends
    /// one energy point and switches the game to the current gameplay level.
    /// </summary>
    private void OnPlaySelect( GameObject go )
    {
        SceneManager.RemoveTopSceneFromStack();

        GameManager.Instance.m_GameStats = new Dictionary<string, GameStats>();
        GameManager.Instance.m_SessionId = Guid.NewGuid();

        // At full energy the refill clock restarts now, so EnergyBarScript counts the first refill
        // interval from this spend rather than from an old timestamp.
        if ( PlayerProfile.CurrentEnergyPoints == PlayerProfile.MaxEnergyPoints )
            PlayerProfile.LastEnergyRefillTime = DateTime.Now;

        PlayerProfile.CurrentEnergyPoints--;
        PlayerProfile.LastPlayedTime = DateTime.Now;
        GameEvents.LogEvent( "Energy-Lost", new Dictionary<string, string>() { {"VIA", "Map"}, {"LS", GameManager.Instance.m_CurrentGamePlayLevelNumber.ToString()} } );

        GameManager.Instance.ChangeGameState( GameState.GamePlay );
        GameManager.Instance.ChangeLevel( GameManager.Instance.m_CurrentGamePlayLevelNumber );

        // A race is counted and an ad flagged only when ads are on and no ad is pending. While
        // IsShowAd stays true, further races are not counted here.
        if ( Settings.IsAdEnabled && !Settings.IsShowAd )
        {
            Settings.IsShowAd = true;
            Settings.RaceCount++;
        }
    }

    private void OnUpgradeSelect( GameObject go )
    {
        GameEvents.LogEvent( "CharUGSidebarTap" );
        SceneManager.PushScene( "StoreMyCharactersScene", true );
    }

    /// <summary>
    /// Returns the position of the named zone in ZoneManager.AllZones. With no match it returns the
    /// number of zones, one past the last index.
    /// </summary>
    private int GetZoneIndexForZone( string zoneName )
    {
        int index = 0;
        foreach ( ZoneInfo zone in ZoneManager.AllZones )
        {
            if ( zone.Name == zoneName ) return index;
            index++;
        }
        return index;
    }

    private void OnBackSelect( GameObject go )
    {
        SceneManager.PopScene( false );
    }

    /// <summary>
    /// Called by the staggered Invoke calls; each call shows the next row and advances the shared
    /// index.
    /// </summary>
    private void AnimateChallenge()
    {
        UIChallengeItem challengeItem = m_ChallengesList[ m_ChallengeAnimationIndex ];
        challengeItem.gameObject.SetActive( true );
        m_ChallengeAnimationIndex++;
    }

    private void EnablePlayButton()
    {
        m_PlayButton.SetActive( true );
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }


    /// <summary>
    /// Rebuilds the lobby from scratch with the local player first, followed by AI players.
    /// </summary>
    private void CreatePlayers()
    {
        GameManager.Instance.m_LobbyPlayers.Clear();

        PlayerInfo playerInfo	= new PlayerInfo();
        playerInfo.m_sCharacterName = PlayerProfile.CurrentCharacterName;
        playerInfo.m_sPlayerName = PlayerProfile.PlayerName;

        GameManager.Instance.m_LobbyPlayers.Add( playerInfo );

        CreateAiPlayers();
    }
    private void CreateAiPlayers()
    {
        CancelInvoke("CreateAiPlayer");

        // Adds AI players until the lobby holds four entries in total. Each pick gets the current
        // gameplay level's map name and the lobby list built so far.
        while ( GameManager.Instance.m_LobbyPlayers.Count < 4 )
        { 
            PlayerInfo playerInfo = AILevelManager.GetAIForMap( ZoneManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber ).MapName, GameManager.Instance.m_LobbyPlayers );
            GameManager.Instance.m_LobbyPlayers.Add( playerInfo );
        }

        // The play button is enabled here; PopulateChallengesForLevel hides it again during the
        // row reveal.
        m_PlayButton.SetActive( true );
    }

    private void OnFacebookLoginTap( GameObject go )
    {
        // The button is disabled while login is pending so repeated taps do not start more logins.
        // FacebookOnLogin re-enables it when login fails or the account already exists.
        m_FacebookLoginButton.IsEnabled = false;
        m_FacebookLoginButton.ShowMessage( "Connecting facebook..." );
        GameManager.Instance.Facebook.Login( FacebookOnLogin );
    }

    /// <summary>
    /// Fills friend slots in list order. A null or empty list shows the no-friends label instead.
    /// </summary>
    private void PopulateFriendsList( List<FacebookFriend> facebookFriends )
    {
        m_FacebookLoginButton.gameObject.SetActive( false );
        m_Loader.gameObject.SetActive( false );

        if ( facebookFriends == null || facebookFriends.Count < 1 )
        {
            m_NoFriendsLabel.gameObject.SetActive( true );
            return;
        }

        m_NoFriendsLabel.gameObject.SetActive( false );
        m_FriendsGrid.SetActive( true );

        int counter = 0;
        foreach ( FriendListItem item in m_FriendsList )
        {
            // Only as many slots as there are friends are shown. Friends beyond the slot count are
            // left out, and unused slots are hidden.
            if ( counter < facebookFriends.Count )
            {
                FacebookFriend facebookFriend = facebookFriends[ counter ];
                item.gameObject.SetActive( true );
                // The best time is rounded to two decimals, so 12.3456 is shown as 12.35.
                item.m_Time.GetComponent<UILabel>().text    = string.Format( "{0}", Math.Round( facebookFriend.BestTime, 2 ) );
                item.ShowStars( facebookFriend.ChallengesCompleted );
                item.m_ProfilePic.GetComponent<ImageDownloader>().ShowImageFromURL( facebookFriend.ImageURL );
                counter++;
            }
            else
            {
                item.gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// The profile is stored whatever the status. Success fetches friends, AlreadyExists opens the
    /// progress comparison, and Failed re-enables the button; any other status changes nothing
    /// here.
    /// </summary>
    private void FacebookOnLogin( FacebookAuthStatus status , IDictionary<string, object> profile )
    {
        m_ProfileObject = profile;

        if ( status == FacebookAuthStatus.Success )
        {
            m_FacebookLoginButton.ShowMessage( "Fetching friends..." );
            // Friends arrive through OnFacebookFriendFetched, which also hides the login button.
            SocialManager.GetFriendsInLevel( m_LevelInfo, ( facebookFriends ) => this.OnFacebookFriendFetched( facebookFriends ) );
            GameEvents.LogEvent( "FBLogin-Connect", new Dictionary<string, string>() { {"VIA", String.Format("GS-L{0}-FBLogin", m_LevelInfo.LevelNumber)} } );
        }
        else
        {
            if ( status == FacebookAuthStatus.AlreadyExists )
            {
                m_FacebookLoginButton.IsEnabled = true;
                m_FacebookLoginButton.ShowMessage( "Account already exists!" );
                ShowPlayerProfileOverridePopup();
            }
            else if ( status == FacebookAuthStatus.Failed  )
            {
                m_FacebookLoginButton.IsEnabled = true;
                m_FacebookLoginButton.ShowMessage( "Failed to login! Try again" );
                GameEvents.LogEvent( "FBLogin-Cancel", new Dictionary<string, string>() { {"VIA", String.Format("GS-L{0}-FBLogin", m_LevelInfo.LevelNumber)} } );
            }
        }
    }

    private void OnFacebookFriendFetched( List<FacebookFriend> facebookFriends )
    {
        m_FacebookLoginButton.gameObject.SetActive( false );
        PopulateFriendsList( facebookFriends );
    }

    private void OnPopupCancel()
    {
        m_Popup.Close();
    }

    /// <summary>
    /// Creates the comparison popup under the same parent as this one, places it at local z -154
    /// and resets its scale after reparenting. Local and online zone, trophies, coins and gems are
    /// filled only when a non-empty online profile was stored; the profile keys are read by name.
    /// OK keeps local progress and cancel takes the online one.
    /// </summary>
    public void ShowPlayerProfileOverridePopup()
    {
        accountMigrationPopup = (GameObject) Instantiate( m_AccoutMigrationPopupPrefab, Vector3.one, Quaternion.identity );
        accountMigrationPopup.transform.parent = gameObject.transform.parent;
        accountMigrationPopup.transform.localPosition = new Vector3( 0, 0, -154 );
        accountMigrationPopup.transform.localScale = Vector3.one;
    
        AccountMigrationPopup popup = accountMigrationPopup.GetComponent<AccountMigrationPopup>();
        popup.m_ListenerObject = gameObject;

        if ( m_ProfileObject != null && m_ProfileObject.Count > 0 )
        {
            popup.m_LocalZone.text = string.Format( "Zone {0}", ZoneManager.CurrentZoneNumber ); 
            popup.m_LocalTrophies.text  = PlayerProfile.CurrentTrophies.ToString();
            popup.m_LocalCoins.text     = PlayerProfile.Coins.ToString();
            popup.m_LocalGems.text      = PlayerProfile.CurrentGems.ToString();

            popup.m_OnlineZone.text    =  string.Format( "Zone {0}", m_ProfileObject[ "current_zone" ] );
            popup.m_OnlineTrophies.text = m_ProfileObject[ "current_trophies" ].ToString();
            popup.m_OnlineCoins.text    = m_ProfileObject[ "coins" ].ToString();
            popup.m_OnlineGems.text     = m_ProfileObject[ "current_gems" ].ToString();
        }

        popup.m_sOkFunctionName = "OnOverrideWithLocal";
        popup.m_sCancelFunctionName = "OnOverrideWithOnline";
    }

    /// <summary>
    /// Closes the comparison popup and asks, through the shared popup, for confirmation to upload
    /// local progress; cancel goes to OnMigrationCancel.
    /// </summary>
    private void OnOverrideWithLocal()
    {
        accountMigrationPopup.SetActive( false );
        DestroyObject( accountMigrationPopup );
        m_Popup.m_sOkFunctionName = "OnOverrideWithLocalConfirm";
        m_Popup.m_sCancelFunctionName = "OnMigrationCancel";
        m_Popup.Show( "Are you sure you want to update your online account with your local progress?", PopUpType.StandardPopup );
    }

    /// <summary>
    /// Works like OnOverrideWithLocal, but confirming downloads the online progress instead.
    /// </summary>
    private void OnOverrideWithOnline()
    {
        accountMigrationPopup.SetActive( false );
        DestroyObject( accountMigrationPopup );
        m_Popup.m_sOkFunctionName ="OnOverrideWithOnlineConfirm";
        m_Popup.m_sCancelFunctionName = "OnMigrationCancel";
        m_Popup.Show( "Are you sure you want to download your online progress to your local account?", PopUpType.StandardPopup );
    }

    /// <summary>
    /// Hides both buttons so the popup cannot be dismissed while the backup runs;
    /// OnLocalSyncComplete receives the result.
    /// </summary>
    private void OnOverrideWithLocalConfirm()
    {
        m_Popup.m_OkButton.SetActive( false );
        m_Popup.m_CancelButton.SetActive( false );

        m_Popup.m_Message.text = "Syncing your progress with online server\n\nSyncing...";
        SocialManager.Backup( ( status ) => OnLocalSyncComplete( status ) );
    }

    private void OnOverrideWithOnlineConfirm()
    {
        // Restoring runs synchronously. On success the scene returns to the main menu after 0.2 s.
        // On failure a message popup appears whose OK leads to OnMigrationCancel, and Facebook is
        // logged out.
        bool status = SocialManager.RestoreProfile( m_ProfileObject );
        
        if ( status )
        {
            m_Popup.m_OkButton.SetActive( false );
            m_Popup.m_CancelButton.SetActive( false ); 
            m_Popup.m_Message.text = "Progress downloaded successfully!";
            Invoke( "OnSyncSuccessful", 0.2f );
        }
        else
        {
            m_Popup.m_sOkFunctionName = "OnMigrationCancel";
            m_Popup.m_OkButton.SetActive( true );
            m_Popup.Show( "Oops!\nSome problem has occured while downloading your progress from server. \nPlease try again later.", PopUpType.MessagePopup );
            GameManager.Instance.Facebook.Logout();
        }
    }

    private void OnLocalSyncComplete( bool status )
    {
        if ( status )
        {
            m_Popup.m_Message.text = "Progress synced successfully!";
            Invoke( "OnSyncSuccessful", 0.2f );
        }
        else
        {
            // OK leads to OnMigrationCancel, which restores the popup's buttons and logs Facebook
            // out.
            m_Popup.m_sOkFunctionName = "OnMigrationCancel";
            m_Popup.m_OkButton.SetActive( true );
            m_Popup.Show( "Oops!\nSome problem has occured while syncing with server. \nPlease try again later.", PopUpType.MessagePopup );
        }
    }

    private void OnSyncSuccessful()
    {
        SceneManager.PopSceneTo( "MainMenu", false );
    }

    /// <summary>
    /// Undoes the migration setup on the shared popup: cancel goes back to OnPopupCancel and both
    /// buttons return. The popup then closes and Facebook is logged out.
    /// </summary>
    private void OnMigrationCancel()
    {
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";
        m_Popup.m_OkButton.SetActive( true );
        m_Popup.m_CancelButton.SetActive( true );
        m_Popup.Close();
        GameManager.Instance.Facebook.Logout();
    }
}

/*
 * Drives the popup shown for a locked world zone. PopulateWorldLockPopup stores the ZoneInfo and
 * fills in trophy progress, description, button text and the friends or Facebook-login area; it
 * must run before the button handlers, which all read m_ZoneInfo. Finish-button taps take one of
 * three paths: a first-time gem grant, starting the unlock timer, or asking m_Target to unlock
 * with gems. While a zone is unlocking, ShowUnlocking repeats ZoneUnlockUpdate every 0.1 s to
 * refresh the countdown, and sends the unlock once time runs out. Requests go to m_Target through
 * SendMessage with DontRequireReceiver.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WorldLockPopupScript : MonoBehaviour
{
    /// <summary>
    /// Receives the popup's SendMessage requests: unlock, confirmation, friends refresh and profile
    /// override.
    /// </summary>
    public GameObject m_Target;
    public GameObject m_Shadow;
	public UILabel m_DescriptionLabel;
	public UILabel m_TrophiesCount;
	public UISlider m_ProgressBar;
	public GameObject m_FinishButton;
	public UISprite m_GemsIcon;
	public GameObject m_TrophyIcon;
    public ZoneInfo m_ZoneInfo;
    public GameObject m_ZoneGameObject;
    //Social
    public GameObject m_FriendsGrid;
    public FacebookLoginButton m_FacebookLoginButton;
    /// <summary>
    /// Fixed pool of friend slots, filled in order by PopulateFriendsListForCurrentZone.
    /// </summary>
    public List<GameObject> m_FriendsList;
    public UILabel m_NoFriendsLabel;
    public UISprite m_Loader;
    public UILabel m_UnlockNow;

    void Start()
    {
		UIEventListener.Get(m_FinishButton).onClick += OnFinishNowSelect;
		UIEventListener.Get(m_FacebookLoginButton.gameObject).onClick += OnFacebookLoginTap;

		// The loader stays hidden until a login or friends fetch is in progress.
		m_Loader.gameObject.SetActive(false);
        //set shadow size
        m_Shadow.transform.localScale = new Vector3((float)Screen.width, (float)Screen.height, 1f);
    }

    public void ClosePopup()
    {
        // The repeating countdown is cancelled before the popup is deactivated.
        CancelInvoke("ZoneUnlockUpdate");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called every 0.1 s by ShowUnlocking and does nothing unless the zone IsUnlocked. At zero
    /// remaining time, UnLockZone closes the popup, which cancels the repeat.
    /// </summary>
    void ZoneUnlockUpdate()
    {
        if (m_ZoneInfo.IsUnlocked)
        {
            if (m_ZoneInfo.TimeRemainingToPlay <= 0)
            {
                UnLockZone();
            }
            else
            {
				// The bar shows the remaining share of the unlock time: 1800 of 3600 seconds gives
				// 0.5.
				float progressValue = (m_ZoneInfo.TimeRemainingToPlay * 1.0f) / (m_ZoneInfo.SecondsToUnlock);
				if (progressValue > 1) progressValue = 1;
                m_ProgressBar.sliderValue = progressValue;
                TimeSpan t = TimeSpan.FromSeconds(m_ZoneInfo.TimeRemainingToPlay);
                // Whole hours are printed, days included; 90000 seconds shows 25h:00m:00s.
                m_TrophiesCount.text = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", (int)t.TotalHours, t.Minutes, t.Seconds);
                m_FinishButton.GetComponentInChildren<UILabel>().text = m_ZoneInfo.GemsRequiredToUnlock.ToString();
            }

        }

    }



    public void PopulateWorldLockPopup(ZoneInfo zoneInfo)
    {
        m_ZoneInfo = zoneInfo;
        // Reads like "30 / 40" (current trophies / trophies required).
        m_TrophiesCount.text = PlayerProfile.CurrentTrophies.ToString() + " / " + m_ZoneInfo.TrophiesToUnlock.ToString();

		// 30 of 40 gives 0.75, and a surplus is capped at 1. If TrophiesToUnlock is 0, any nonzero
		// trophy count yields infinity, which the cap also turns into 1.
		float progressValue = (PlayerProfile.CurrentTrophies * 1.0f) / (m_ZoneInfo.TrophiesToUnlock);
		if (progressValue > 1) progressValue = 1;
		m_ProgressBar.sliderValue = progressValue;


		// The checks run in order: recently unlocked, then unlocking but not yet playable, then
		// still locked.
		if (m_ZoneInfo.IsRecentlyUnlocked) 
		{
			m_DescriptionLabel.text = "You can unlock this world now.";
			// The gem icon is hidden because the button reads "Unlock" rather than a gem cost.
			m_GemsIcon.gameObject.active = false;
			m_FinishButton.GetComponentInChildren<UILabel>().text =  "Unlock";
		} 
        else if (m_ZoneInfo.IsUnlocked && !m_ZoneInfo.IsPlayable) 
        {
            ShowUnlocking();
        }
        else
        {
			int moreTrophies = m_ZoneInfo.TrophiesToUnlock - PlayerProfile.CurrentTrophies;
            // 40 - 38 = 2 gives "2 more trophies to unlock", and 1 gives "1 more trophy". Zero or
            // a negative number takes the plural wording.
            m_DescriptionLabel.text = moreTrophies.ToString() + (moreTrophies > 1 ? " more trophies" : " more trophy") + " to unlock";
            m_FinishButton.GetComponentInChildren<UILabel>().text = m_ZoneInfo.GemsRequiredToUnlock.ToString();
			m_GemsIcon.gameObject.active = true;
        }

        // Friends are shown only for a logged-in user. Otherwise the login button is offered
        // instead.
        if (GameManager.Instance.Facebook.IsLoggedIn)
        {
            PopulateFriendsListForCurrentZone();
        }
        else
        {
			m_NoFriendsLabel.gameObject.SetActive(false);
			m_FacebookLoginButton.gameObject.SetActive(true);
			m_FacebookLoginButton.IsEnabled = true;
			m_FacebookLoginButton.ShowMessage("See your friends in this world");
        }
    }

    public void ShowUnlocking()
    {
		m_FinishButton.GetComponentInChildren<UILabel>().text =  m_ZoneInfo.GemsRequiredToUnlock.ToString();
		m_GemsIcon.gameObject.active = true;
        m_DescriptionLabel.text = "This world is currently being prepared.";
		// Swaps the trophy icon for a timer sprite; MakePixelPerfect resizes it to the sprite's
		// own size.
		m_TrophyIcon.GetComponent<UISprite>().spriteName = "popup_timer";
		m_TrophyIcon.GetComponent<UISprite>().MakePixelPerfect();

		TimeSpan t = TimeSpan.FromSeconds(m_ZoneInfo.SecondsToUnlock);
		// Uses the Hours component, so 90000 seconds shows 01h:00m:00s. The countdown branch of
		// ZoneUnlockUpdate writes its own text over this.
		m_TrophiesCount.text = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",t.Hours,t.Minutes,t.Seconds);


        // First tick after 0.1 s, then every 0.1 s until ClosePopup cancels it.
        InvokeRepeating("ZoneUnlockUpdate", 0.1f, 0.1f);
        
    }


    void OnFinishNowSelect(GameObject go)
    {
            // check for first time unlocking
            bool isFirstTimeWorldUnlockDone = LocalStorage.Instance.GetBool("is_firsttime_world_unlock_done");
            // On the first tap ever, the player gets exactly the gem cost (cost 50 adds 50 gems)
            // and the target is asked to confirm. It returns before any unlock path.
            if(!isFirstTimeWorldUnlockDone)
            {
                PlayerProfile.CurrentGems += m_ZoneInfo.GemsRequiredToUnlock;
                m_Target.SendMessage("OnZoneUnlockConfirmation", null, SendMessageOptions.DontRequireReceiver);
                LocalStorage.Instance.SetBool("is_firsttime_world_unlock_done",true); // entry will be fetch next game session
                return;
            }
            // for unlocked tiles showing clock
            if(m_ZoneInfo.IsRecentlyUnlocked)
            {
                // The unlock timer starts from the current time.
                m_ZoneInfo.StartUnlocking(DateTime.Now);

				// Any earlier unlock notification is cancelled, then a new one is scheduled for
				// now plus TimeRemainingToPlay, which is read after StartUnlocking has run.
				LocalNotificationManager.CancelNotification("Unlock Zone", LocalNotificationManager.NotificationType.UnlockNotification);
                string message = string.Format("Yay! Zone {0} has been unlocked and is now ready! Check it out!",m_ZoneInfo.Number);
				LocalNotificationManager.ScheduleNotification( message , DateTime.Now.AddSeconds( m_ZoneInfo.TimeRemainingToPlay), LocalNotificationManager.NotificationType.UnlockNotification );

                // Switches the popup to the countdown view and starts the repeating update.
                ShowUnlocking();

                GameEvents.LogEvent("Map-Z{0}-AutoUnlock", m_ZoneInfo.Number.ToString(), new Dictionary<string, string>());
                return;
            }

			// A locked zone after the first-time grant: the target is asked to unlock with gems,
			// and this popup's object is passed along.
			if (m_Target != null)
			{
				m_Target.SendMessage("UnlockZoneUsingGems", gameObject, SendMessageOptions.DontRequireReceiver);
			}

			// The event records the payment type and the gem cost, keyed by zone number.
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			eventParams.Add("ET", "Gems");
			eventParams.Add("EN", m_ZoneInfo.GemsRequiredToUnlock.ToString());
			GameEvents.LogEvent("Map-Z{0}-FinishNow-Tap", m_ZoneInfo.Number.ToString(), eventParams);
    }

    void UnLockZone()
    {
        // Closing first stops the repeating update before the target is told to unlock.
        ClosePopup();
        if (m_Target != null)
        {
            m_Target.SendMessage("UnlockZone", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnDisable()
    {
        // Stops coroutines started on this behaviour when the popup is disabled.
        StopAllCoroutines();
    }

	void OnFacebookLoginTap(GameObject go)
	{
		// During login the loader replaces the button; FacebookOnLogin restores whichever one fits
		// the result.
		m_Loader.gameObject.SetActive(true);
		m_FacebookLoginButton.gameObject.SetActive(false);
		GameManager.Instance.Facebook.Login(FacebookOnLogin);
		GameEvents.LogEvent("Map-Z{0}-FBLogin-Tap", m_ZoneInfo.Number.ToString(), new Dictionary<string, string>());
	}

    public void PopulateFriendsListForCurrentZone()
    {
		// The login button is hidden in both outcomes below.
		m_FacebookLoginButton.gameObject.SetActive(false);


        // With no friends data, the loader stays on and the grid is left as it was.
        if (m_ZoneInfo.Friends == null || m_ZoneInfo.Friends.Count < 1 )
        {
			m_NoFriendsLabel.gameObject.SetActive(false);
            m_Loader.gameObject.SetActive(true);
            return;
        }

		m_Loader.gameObject.SetActive(false);
		m_NoFriendsLabel.gameObject.SetActive(false);
        m_FriendsGrid.SetActive(true);

        List<FacebookFriend> friends = m_ZoneInfo.Friends;

        
        int i = 0;
        // Slots are filled in list order. Three friends and five slots show three images and hide
        // two; friends beyond the slot count are not shown.
        foreach (GameObject go in m_FriendsList)
        {
            if (i < friends.Count)
            {
                FacebookFriend friend = friends[i];
                go.SetActive(true);
                go.GetComponent<ImageDownloader>().ShowImageFromURL(friend.ImageURL);
                i++;
            }
            else go.SetActive(false);
        }
    }





	void FacebookOnLogin(FacebookAuthStatus status , IDictionary<string, object> profile)
    {
			// The loader is hidden first. A successful login turns it back on while friends are
			// fetched.
			m_Loader.gameObject.SetActive(false);
			Dictionary<string, string> eventParams;
			if(status == FacebookAuthStatus.Success)
			{
				m_Loader.gameObject.SetActive(true);
                // The fetch result arrives in OnFacebookFriendFetched.
                SocialManager.GetFriendsInZones(OnFacebookFriendFetched);
				eventParams = new Dictionary<string, string>();
				eventParams.Add("VIA", string.Format("Map-Z{0}-FBLogin", m_ZoneInfo.Number));
				GameEvents.LogEvent("FBLogin-Connect", eventParams);
			}
			else if(status == FacebookAuthStatus.AlreadyExists)
			{
				// The button comes back enabled, and the existing profile goes to the target so it
				// can offer an override.
				m_FacebookLoginButton.gameObject.SetActive(true);
				m_FacebookLoginButton.IsEnabled = true;
				m_FacebookLoginButton.ShowMessage("Account already exists!");
				if (m_Target != null)
				{
					m_Target.SendMessage("ShowPlayerProfileOverridePopup", profile, SendMessageOptions.DontRequireReceiver);
				}
			}
			else if(status == FacebookAuthStatus.Failed)
			{
				m_FacebookLoginButton.gameObject.SetActive(true);
				m_FacebookLoginButton.IsEnabled = true;
				m_FacebookLoginButton.ShowMessage("Failed to login! Try again");
				eventParams = new Dictionary<string, string>();
				eventParams.Add("VIA", string.Format("Map-Z{0}-FBLogin", m_ZoneInfo.Number));
				GameEvents.LogEvent("FBLogin-Cancel", eventParams);
			}
    }

    /// <summary>
    /// The fetched list is not read here; the target is told to refresh and given this popup's
    /// object.
    /// </summary>
    void OnFacebookFriendFetched(List<FacebookFriend> facebookFriends)
    {
			if (m_Target != null)
			{
				m_Target.SendMessage("RefreshFacebookFriends", gameObject, SendMessageOptions.DontRequireReceiver);
			}
    }

	public void ShowFirstTimeUnlockTutorial()
	{
		// check condition
		if (m_ZoneInfo.IsUnlocked || m_ZoneInfo.IsRecentlyUnlocked)
		{
			LocalStorage.Instance.SetBool("is_firsttime_world_unlock_done", true);
			return;
		}

		// The atlas is read from the finish button's sprite before the button is moved.
		UIAtlas atlas = m_FinishButton.GetComponentInChildren<UISprite>().atlas;
		// Create a panel that will be the parent of everything
		m_FinishButton.SetActive(false);
		m_UnlockNow.gameObject.SetActive(false);

		GameObject hoverPanelGO = new GameObject("HoverPanel");
		// Dimming layer at depth 14, one below the content panel at 15.
		hoverPanelGO.AddComponent<UIPanel>().depth = 14;
		hoverPanelGO.transform.parent = gameObject.transform;
		hoverPanelGO.transform.localScale = Vector3.one;
		hoverPanelGO.transform.localPosition = Vector3.zero;
		
		//Add background
		UISprite background = NGUITools.AddSprite(hoverPanelGO, atlas, "popupBgTile");
		Vector3 scale = background.transform.localScale;
		// Scaling the background to 2000 makes it cover the screen. Its BoxCollider gives touches
		// a target, so they hit it instead of the widgets behind.
		scale.x = scale.y = 2000;
		background.transform.localScale = scale;
		background.gameObject.AddComponent<BoxCollider>();
		Vector3 pos = background.transform.localPosition;
		pos.z = -10;
		background.transform.localPosition = pos;
		
		// Create another panel that will hold the content
		GameObject overlayPanelGO = new GameObject("FinishButtonPanel");
		// Content panel at depth 15, drawn above the dimming layer.
		overlayPanelGO.AddComponent<UIPanel>().depth = 15;
		overlayPanelGO.transform.parent = gameObject.transform;
		overlayPanelGO.transform.localScale = Vector3.one;
		overlayPanelGO.transform.localPosition = Vector3.zero;
		
		// The panels and background use the HUD layer.
		hoverPanelGO.layer = LayerMask.NameToLayer("HUD");
		background.gameObject.layer = LayerMask.NameToLayer("HUD");
		overlayPanelGO.layer = LayerMask.NameToLayer("HUD");
		
		//Add width button to next panel
		m_FinishButton.transform.parent = overlayPanelGO.transform;
		pos = m_FinishButton.transform.localPosition;
		pos.z = -20;
		m_FinishButton.transform.localPosition = pos;
		m_FinishButton.SetActive(true);

		//4th step arrow placement
		var arrow = NGUITools.AddWidget<UITexture>(this.gameObject);
		arrow.shader = Shader.Find("Unlit/TransparentColored");
		arrow.mainTexture = Resources.Load("Textures/Arrow") as Texture2D;
		arrow.transform.parent = overlayPanelGO.transform;
		pos = arrow.transform.localPosition;
		pos.x = 310f;
		pos.y = -190f;
		pos.z = 0f;
		arrow.transform.localPosition = pos;
		arrow.transform.localRotation = Quaternion.Euler(0, 0, 45);

		// The arrow swings back and forth between (310,-190,0) and (343,-200,0), each leg taking
		// 0.8 s.
		var tweenPos = arrow.gameObject.AddComponent<TweenPosition>();
		tweenPos.from = pos;
		tweenPos.to = new Vector3(343, -200, 0);
		tweenPos.duration = 0.8f;
		tweenPos.style = UITweener.Style.PingPong;
		tweenPos.Play(true);
		

		//Add more information on label
        UIFont widgetFont = m_DescriptionLabel.font;
		var newLabel = NGUITools.AddWidget<UILabel>(overlayPanelGO);
		newLabel.font = widgetFont;
		newLabel.transform.localScale = Vector3.one;
		newLabel.fontSize = 28;
		newLabel.text = "Unlock zones instantly\nwith gems";
		newLabel.width = 500;
		newLabel.depth = 30;
		// The hint label sits 160 units below the finish button.
		pos = m_FinishButton.transform.localPosition;
		pos.y = pos.y - 160;
		pos.z = 0f;
		newLabel.transform.localPosition = pos;

		//unlock now labels
		m_UnlockNow.text = "Unlock for free";
		// The "Unlock for free" label also moves to the content panel so it stays visible above
		// the background.
		m_UnlockNow.transform.parent = overlayPanelGO.transform;
		m_UnlockNow.gameObject.SetActive(true);

		//5th step highlight gems
		UILabel gemsLabel = m_FinishButton.GetComponentInChildren<UILabel>();
		// An outlined white label is added inside the finish button, 25 units above its gem label
		// and at z -30.
		var costLabel = NGUITools.AddWidget<UILabel>(m_FinishButton);
		costLabel.font = widgetFont;
		costLabel.transform.localScale = Vector3.one;
		costLabel.fontSize = 40;
		costLabel.text = "__";
		pos = gemsLabel.transform.localPosition;
        pos.x = pos.x;
		pos.y = pos.y + 25;
		pos.z = -30;
		costLabel.transform.localPosition = pos;
		costLabel.depth = 20;
        costLabel.width = 120;
			
		costLabel.effectStyle = UILabel.Effect.Outline;
		costLabel.color = Color.white;
	}

}

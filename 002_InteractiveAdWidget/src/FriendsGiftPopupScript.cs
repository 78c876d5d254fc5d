/*
 * Shows a popup that lists friends or gifts as checkable rows and acts on the rows that are
 * checked. AskGiftsFromFriends opens request mode; it either waits for an asynchronous friend
 * fetch or first asks the user to log in to Facebook. ShowAcceptGifts opens accept or send mode
 * with a gift list it is given. In every mode the rows are created into m_FriendsList, and
 * HelpButtonOnTap later reads each row's GiftItem checkbox. Closing destroys the popup, so the
 * asynchronous callbacks can arrive after it is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendsGiftPopupScript : MonoBehaviour 
{
	/// <summary>
	/// Receives accepted gifts through GiftsAccepted, is asked to refresh friends after a login,
	/// and shows the profile override popup when the account already exists.
	/// </summary>
	public ZoneSelectionScene m_Target;
	public UILabel m_Header;
	public UIPanel m_ClippedPanel;
	public JuneDragablePanel m_ItemsDragablePanel;
	public UIGrid m_ItemsGrid;
	public GameObject m_GiftItemPrefab;
	public GameObject m_HelpButton;
	public GameObject m_CloseButton;
	public UILabel m_HelpButtonText;
	public UILabel m_LoadingMessage;
	public FacebookLoginButton m_FacebookLoginButton;

	public AudioClip m_SoundfxGiftReceived;
	public AudioClip m_SoundfxGiftRequest;
	public AudioClip m_SoundfxGiftSent;
	
	/// <summary>
	/// Holds the row objects created by m_ItemsDragablePanel.Populate. It is null until rows are
	/// built, and HelpButtonOnTap iterates it.
	/// </summary>
	private List<GameObject> m_FriendsList;
	/// <summary>
	/// Set by AskGiftsFromFriends or ShowAcceptGifts. It picks the branch that HelpButtonOnTap,
	/// CloseButtonOnTap and FacebookOnLogin take.
	/// </summary>
	private GiftPopupType currentPopupType;

	void Start () 
	{
		UIEventListener.Get(m_HelpButton).onClick += HelpButtonOnTap;
		UIEventListener.Get(m_CloseButton).onClick += CloseButtonOnTap;
		UIEventListener.Get(m_FacebookLoginButton.gameObject).onClick += OnFacebookLoginTap;
	}
	
	void CloseButtonOnTap(GameObject go)
	{
        if (currentPopupType == GiftPopupType.RequestGift)
        {
            // Requires SceneManager.SceneAttributes to hold a "viaEnergy" entry; the lookup would
            // throw without it.
            GameEvents.LogEvent("Map-Energy-Refill-AskFriends-Cancel", new Dictionary<string, string> { { "VIA", SceneManager.SceneAttributes["viaEnergy"].ToString() } });
        }
		ClosePopup();
	}
	
	public void AskGiftsFromFriends()
	{
		// Destroys the rows from an earlier showing, so reopening the popup never shows stale
		// rows.
		if (m_FriendsList != null && m_FriendsList.Count > 0)
		{
			foreach(GameObject item in m_FriendsList)
				DestroyObject(item);
			m_FriendsList.Clear();
			m_FriendsList = null;
		}
		currentPopupType = GiftPopupType.RequestGift;
		// The help button's collider stays off until FacebookFriendFetched has built rows. This
		// keeps HelpButtonOnTap from iterating a null m_FriendsList.
		m_HelpButton.GetComponent<BoxCollider>().enabled = false;
		m_ItemsGrid.gameObject.SetActive(false);

		if (GameManager.Instance.Facebook.IsLoggedIn)
		{
			m_FacebookLoginButton.gameObject.SetActive(false);
			m_LoadingMessage.text = "Loading Friends...";
			m_LoadingMessage.gameObject.SetActive(true);
			if (currentPopupType == GiftPopupType.RequestGift)
			{
				// The result arrives later in FacebookFriendFetched.
				SocialManager.GetFriendsPlayingForRequest(FacebookFriendFetched);
			}
		}
		else
		{
			m_LoadingMessage.gameObject.SetActive(false);
			m_FacebookLoginButton.gameObject.SetActive(true);
			m_FacebookLoginButton.IsEnabled = true;
			m_FacebookLoginButton.ShowMessage("Login to get free lives from your friends");
			m_HelpButton.SetActive(false);
		}

		PlaySound(m_SoundfxGiftRequest);
	}

	public void ShowAcceptGifts(GiftPopupType popupType, List<Gift> gifts)
	{
		currentPopupType = popupType;
		m_FacebookLoginButton.gameObject.SetActive(false);
		m_LoadingMessage.gameObject.SetActive(false);

		if (m_FriendsList != null && m_FriendsList.Count > 0)
		{
			foreach(GameObject item in m_FriendsList)
				DestroyObject(item);
			m_FriendsList.Clear();
			m_FriendsList = null;
		}
		
		m_FriendsList = new List<GameObject>();
		
		m_ItemsGrid.gameObject.SetActive(true);
		// m_FriendsList is handed in to collect the created rows, which HelpButtonOnTap reads
		// later.
		m_ItemsDragablePanel.Populate<Gift>(m_GiftItemPrefab, OnFriendSelected, gifts, JuneDragablePanel.PopulateGifts,m_FriendsList);
		m_HelpButton.SetActive(true);
		m_HelpButton.GetComponent<BoxCollider>().enabled = true;

		// Any type other than AcceptGift, such as SendGift, gets the send labels and plays no
		// sound.
		if (popupType == GiftPopupType.AcceptGift)
		{
			m_Header.text = "You have gifts";
			m_HelpButtonText.text = "Accept";
			PlaySound(m_SoundfxGiftReceived);
		}
		else
		{
			m_Header.text = "Help your friends";
			m_HelpButtonText.text = "Send Help";
		}
	}

	void OnFriendSelected(GameObject go)
	{
	}

	/// <summary>
	/// Gathers the rows whose checkbox is ticked and acts on them. If none is ticked nothing is
	/// sent and the popup stays open. Every row must carry a GiftItem.
	/// </summary>
	void HelpButtonOnTap(GameObject go)
	{
		if (currentPopupType == GiftPopupType.RequestGift)
		{
			List<FacebookFriend> friendsList = null;
			foreach (GameObject item in m_FriendsList)
			{
				GiftItem script = item.GetComponent<GiftItem>();
				if (script.m_CheckBox.value)
				{
					if (friendsList == null)
						friendsList = new List<FacebookFriend>();

					//ask for lives from friendss
					friendsList.Add(script.m_FacebookFriend);
				}
			}

			if (friendsList != null && friendsList.Count > 0)
			{
				SocialManager.GiftRequest(friendsList);
                GameEvents.LogEvent("Map-Energy-Refill-AskFriends-Success", new Dictionary<string, string> { { "VIA", SceneManager.SceneAttributes["viaEnergy"].ToString() } });
				ClosePopup();
			}
		}
		else if (currentPopupType == GiftPopupType.AcceptGift)
		{
			List<Gift> friendsList = null;
			foreach (GameObject item in m_FriendsList)
			{
				GiftItem script = item.GetComponent<GiftItem>();
				if (script.m_CheckBox.value)
				{
					if (friendsList == null)
						friendsList = new List<Gift>();

					friendsList.Add(script.m_Gift);
				}
			}
			
			if (friendsList != null && friendsList.Count > 0)
			{
				// m_Target.GiftsAccepted is passed as the completion callback, so m_Target must be
				// set in accept mode.
				SocialManager.GiftAccept(friendsList, m_Target.GiftsAccepted);
				PlaySound(m_SoundfxGiftSent);
				GameEvents.LogEvent("Gift-PS-Accept", new Dictionary<string, string> { {"FC", friendsList.Count.ToString() } });
				ClosePopup();
			}
		}
		else if (currentPopupType == GiftPopupType.SendGift)
		{
			List<Gift> friendsList = null;
			// Send mode also passes the unchecked gifts. This list stays null when every row is
			// ticked.
			List<Gift> unselectedFriendsList = null;
			foreach (GameObject item in m_FriendsList)
			{
				GiftItem script = item.GetComponent<GiftItem>();
				if (script.m_CheckBox.value)
				{
					if (friendsList == null)
						friendsList = new List<Gift>();
					
					friendsList.Add(script.m_Gift);
				}
				else
				{
					if (unselectedFriendsList == null)
						unselectedFriendsList = new List<Gift>();
					
					unselectedFriendsList.Add(script.m_Gift);
				}
			}
			
			if (friendsList != null && friendsList.Count > 0)
			{
				SocialManager.GiftSend(friendsList, unselectedFriendsList, GiftsSent);
				PlaySound(m_SoundfxGiftSent);
				GameEvents.LogEvent("Gift-PS-Send", new Dictionary<string, string> { { "FS", friendsList.Count.ToString() } });
				ClosePopup();
			}

		}
	}

	void FacebookFriendFetched(List<FacebookFriend> friends)
	{
		// The popup may have been closed while the query ran.
		if (this == null)
			return;

		// A null or empty result keeps the help button disabled and only changes the loading text.
		if (friends != null && friends.Count > 0)
		{
			m_FriendsList = new List<GameObject>();
			
			m_ItemsGrid.gameObject.SetActive(true);
			m_ItemsDragablePanel.Populate<FacebookFriend>(m_GiftItemPrefab, OnFriendSelected, friends, JuneDragablePanel.PopulateAskForLives,m_FriendsList);
			m_LoadingMessage.gameObject.SetActive(false);
			m_HelpButton.SetActive(true);
			m_HelpButton.GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			m_LoadingMessage.text = "No friends found. Try again later.";
		}
	}

	void ClosePopup()
	{
		// Coroutines are stopped and the object is destroyed. Pending social callbacks then see
		// this == null.
		StopAllCoroutines();
		gameObject.SetActive(false);
		DestroyObject(gameObject);
	}

	void OnFacebookLoginTap(GameObject go)
	{
		m_FacebookLoginButton.IsEnabled = false;
		m_FacebookLoginButton.ShowMessage("Connecting facebook...");
		GameManager.Instance.Facebook.Login(FacebookOnLogin);
	}
	
	void FacebookOnLogin(FacebookAuthStatus status, IDictionary<string, object> profile)
	{
		// After a successful login, request mode starts the friend fetch that AskGiftsFromFriends
		// skipped while logged out.
		if (status == FacebookAuthStatus.Success)
		{
			m_FacebookLoginButton.gameObject.SetActive(false);
			if (currentPopupType == GiftPopupType.RequestGift)
			{
				SocialManager.GetFriendsPlayingForRequest(FacebookFriendFetched);	
			}
			
			m_LoadingMessage.text = "Loading Friends...";
			m_LoadingMessage.gameObject.SetActive(true);
			
			m_Target.RefreshFacebookFriends(null);
            GameEvents.LogEvent("FBLogin-Connect", new Dictionary<string, string> { { "VIA", "Energy" } });
		}
		else if (status == FacebookAuthStatus.AlreadyExists)
		{
			// The profile goes to m_Target and the popup closes. If m_Target is null, the popup
			// stays open with the button disabled.
			if (m_Target != null)
			{
				m_Target.ShowPlayerProfileOverridePopup(profile);
				ClosePopup();
			}
		}
		else if (status == FacebookAuthStatus.Failed)
		{
			// Re-enables the button so the user can retry.
			m_FacebookLoginButton.IsEnabled = true;
			m_FacebookLoginButton.ShowMessage("Failed to login! Try again");
            GameEvents.LogEvent("FBLogin-Cancel", new Dictionary<string, string> { { "VIA", "Energy" } });
		}
	}

	void PlaySound(AudioClip clip)
	{
		if (GameManager.Instance.m_bSoundFXOn)
		{
			// Needs an AudioSource on this object. Setting clip and calling Play cuts off any
			// sound that is already playing.
			var source = GetComponent<AudioSource>();
			source.clip = clip;
			source.Play();
		}	
	}

	/// <summary>
	/// Only logs the outcome; the popup has usually closed already.
	/// </summary>
	void GiftsSent(bool status)
	{
		if (status)
			MonoBehaviour.print("Gifts sent successfully");
		else 
			MonoBehaviour.print("Gifts sent failed");

	}
}

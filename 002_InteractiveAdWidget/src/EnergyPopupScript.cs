/*
 * Shows the energy refill popup. It reports whether the player's energy is empty, partial or full,
 * counts down to the next slot, and lets the player refill with gems, ask friends or close. Start
 * wires the buttons and calls Refresh, which sets the texts and, while energy is below maximum,
 * starts EnergyUpdate repeating every 0.01 seconds. EnergyUpdate redraws the countdown and calls
 * Refresh again when the energy count changes. With zero energy and the first-time refill flag
 * unset, Refresh builds a forced tutorial overlay once, during which only the refill button works.
 * Close stops the countdown, sets viaScene back to Map and destroys the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnergyPopupScript : MonoBehaviour 
{
	public GameObject m_PopupShadow;
	public GameObject m_Target;
	public UILabel m_Header;
	public UILabel m_Description;
	public UILabel m_Timeremaining;
	public UILabel m_GemsCount;
	public UILabel m_RefillNow;
	public GameObject m_AskFriendButton;
	public GameObject m_RefillButton;
	public GameObject m_CloseButton;
	public GameObject m_ProgressBar;
	
	/// <summary>
	/// Fetched from m_ProgressBar on every Refresh. EnergyUpdate relies on Refresh having run first
	/// to set it.
	/// </summary>
	private UISlider m_ProgressSlider;
	
	/// <summary>
	/// The full refill interval in seconds, PlayerProfile.TimeToRefill minutes times 60, used as
	/// the denominator of the progress bar.
	/// </summary>
	private int m_TimeToRefill;
	/// <summary>
	/// The energy count seen at the last Refresh. EnergyUpdate compares against it to know when to
	/// rebuild the texts.
	/// </summary>
	private int m_OldEnergyPoints;
	
	/// <summary>
	/// Set while the forced first-time refill overlay is up. It blocks Close and Ask Friend taps,
	/// keeps the overlay from being built twice and makes the next refill free.
	/// </summary>
	private bool m_bShowingForceRefill;
	
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(m_AskFriendButton).onClick += OnAskFriendTap;
		UIEventListener.Get(m_RefillButton).onClick += OnRefillSelect;
		UIEventListener.Get(m_CloseButton).onClick += OnCloseSelect;
		
		// The key is removed before the add so that the new value replaces any earlier one.
		SceneManager.SceneAttributes.Remove ("viaScene");
		SceneManager.SceneAttributes.Add ("viaScene", "EnergyRefill");
		
		Refresh ();
		
	}

	/// <summary>
	/// Logs the shown event each time the popup is enabled. It reads the viaEnergy scene attribute,
	/// so that entry is expected to be present when the popup opens.
	/// </summary>
	void OnEnable()
	{
		string strEvent = "Map-Energy-Refill-Shown";
		Dictionary<string, string> prop = new Dictionary<string, string>();
		prop.Add("VIA", SceneManager.SceneAttributes["viaEnergy"].ToString ());
		GameEvents.LogEvent( strEvent, prop);

	}
	#region Refresh
	private void EnergyUpdate()
	{
		// Time left until the next slot is the last refill time plus the interval, minus now. For
		// example, with a 10 minute interval and the last refill 5m30s ago, the span is 4m30s.
		var span = PlayerProfile.LastEnergyRefillTime.AddMinutes(PlayerProfile.TimeToRefill) - DateTime.Now;
		
		// Displays the span as "4m :30s", with seconds padded to two digits.
		m_Timeremaining.text = string.Format("{0}m :{1:00}s", span.Minutes, span.Seconds);
		
		// Fraction of the interval already elapsed. With m_TimeToRefill 600 and 270 seconds left,
		// (600 - 270) / 600 = 0.55.
		m_ProgressSlider.value = (float)(m_TimeToRefill - span.TotalSeconds )/ (float)m_TimeToRefill;
		
		// Reaching full energy stops the countdown before the final Refresh switches the popup to
		// its full state. Any other change in the count just rebuilds the texts.
		if (PlayerProfile.CurrentEnergyPoints >= PlayerProfile.MaxEnergyPoints)
		{
			CancelInvoke("EnergyUpdate");
			Refresh ();
		}
		else if (m_OldEnergyPoints != PlayerProfile.CurrentEnergyPoints)
		{
			Refresh();
		}
	}
	#endregion
	
	#region On Button click events
	
	private void OnRefillSelect(GameObject go)
	{
		Util.Log (" OnRefillSelect ");
		// There is nothing to buy when energy is already full.
		if (PlayerProfile.CurrentEnergyPoints >= PlayerProfile.MaxEnergyPoints)
		{
			return;
		}

		bool bIsFirstTimeRefillDone = LocalStorage.Instance.GetBool("is_firsttime_refill_done");
		// if this is the first time we are showing energy refill tutorial and 0 energy remains, refill free
		if(!bIsFirstTimeRefillDone && m_bShowingForceRefill)
		{
			// Credits the refill cost to the gem balance ahead of the common refill path below.
			// This is how the forced first refill is given at no cost.
			PlayerProfile.CurrentGems += PlayerProfile.GemsRequiredToRefillEnergy;
		}
		else if (PlayerProfile.GemsRequiredToRefillEnergy > PlayerProfile.CurrentGems)
		{
			// Too few gems: the target is asked to show its low-gems popup, the shortfall is
			// logged and the popup closes without refilling.
			m_Target.SendMessage("ShowLowGemsPopup", SendMessageOptions.DontRequireReceiver);

			string strEvent = "Store-InsufficientGems-Tap";
			Dictionary<string, string> prop = new Dictionary<string, string>();
			prop.Add("VIA", "EnergyRefill");
			prop.Add("ET", "Gems");
			prop.Add("EN", PlayerProfile.GemsRequiredToRefillEnergy.ToString ());
			GameEvents.LogEvent( strEvent, prop);
			
			Close ();
			return;

		}
		
		
		// The cost is read before RefillEnergy so that the logged amount is the price at the
		// moment of the tap.
		int nGemCost = PlayerProfile.GemsRequiredToRefillEnergy;
		
		// Hiding the refill button stops a second tap during the 0.2 second delay before Close.
		m_RefillButton.SetActive(false);
		
		m_PopupShadow.SetActive(true);
		
		PlayerProfile.RefillEnergy();
		if(m_bShowingForceRefill)
		{
			m_bShowingForceRefill = false;
		}
		// Refresh switches the texts to the new energy state and stops or restarts the countdown.
		// The HUD is then asked to redraw.
		Refresh ();
		
		m_Target.SendMessage("RefreshHud");
		
		EventManager.LogEvent("EnergyRefilled");
		
		// Close runs 0.2 seconds later, leaving the refreshed popup on screen for that moment.
		Invoke("Close", 0.2f);
		
		string strEventRefill = "GemsUseNow";
		Dictionary<string, string> propRefill = new Dictionary<string, string>();
		propRefill.Add("VIA", "EnergyRefill");
		propRefill.Add("ET", "Gems");
		propRefill.Add("EN", nGemCost.ToString ());
		GameEvents.LogEvent( strEventRefill, propRefill);

	}
	
	private void OnAskFriendTap(GameObject go)
	{
		Util.Log (" OnAskFriendTap ");
		// Ignored while the forced refill overlay is up, so that screen can only be left through a
		// refill.
		if(m_bShowingForceRefill)
			return;

		m_Target.SendMessage("ShowAskForHelpGiftPopup", SendMessageOptions.DontRequireReceiver);
		
		string strEvent = "Map-Energy-Refill-AskFriendsTap";
		Dictionary<string, string> prop = new Dictionary<string, string>();
		prop.Add("VIA", SceneManager.SceneAttributes["viaEnergy"].ToString ());
		GameEvents.LogEvent( strEvent, prop);
		
		Close();
	}
	
	private void Close()
	{
		Util.Log (" Close ");
		// The repeating EnergyUpdate is cancelled before Destroy, so no countdown call runs
		// against the popup being removed.
		CancelInvoke ("OnCloseSelect");
		CancelInvoke("EnergyUpdate");
		
		// Sets viaScene back to Map, replacing the EnergyRefill value set in Start.
		SceneManager.SceneAttributes.Remove ("viaScene");
		SceneManager.SceneAttributes.Add ("viaScene", "Map");
		Destroy(gameObject);
	}
	
	private void OnCloseSelect(GameObject go)
	{
		Util.Log (" OnCloseSelect ");
		if(m_bShowingForceRefill)
			return;
		Close();
	}
	#endregion
	
	
	#region Update UI
	public void Refresh()
	{
		// Stored so that EnergyUpdate can detect a change in energy on a later tick.
		m_OldEnergyPoints = PlayerProfile.CurrentEnergyPoints;
		
		m_TimeToRefill = PlayerProfile.TimeToRefill * 60; //in seconds
		
		m_ProgressSlider = m_ProgressBar.GetComponent<UISlider>();
		
		// Header by energy: zero or less reads as out, at or above maximum as full, and anything
		// between as partial.
		if (PlayerProfile.CurrentEnergyPoints <= 0)
		{
			m_Header.text = "Out of Energy!";
			m_Description.text = string.Format("One energy slot refills every {0} minutes",PlayerProfile.TimeToRefill);
		}
		else if (PlayerProfile.CurrentEnergyPoints >= PlayerProfile.MaxEnergyPoints)
		{
			m_Header.text = "Energy Full!"; //Energy Full
			m_Description.text = "All your energy slots are full! Go race!";
		}
		else
		{
			m_Header.text = "Energy Partially Over!";
			m_Description.text = string.Format("One energy slot refills every {0} minutes",PlayerProfile.TimeToRefill);
		}
		
		// Any running countdown is cancelled first, so repeated Refresh calls from EnergyUpdate
		// never stack more than one repeating invoke.
		CancelInvoke("EnergyUpdate");
		if (PlayerProfile.CurrentEnergyPoints < PlayerProfile.MaxEnergyPoints)
		{
			m_GemsCount.text = PlayerProfile.GemsRequiredToRefillEnergy.ToString();
			// The countdown starts almost at once and repeats every 0.01 seconds.
			InvokeRepeating("EnergyUpdate", 0.01f, 0.01f);
		}
		else
		{
			// Full energy: no countdown, both buy buttons hidden and the bar drawn full.
			m_Timeremaining.text = "Full";
			m_AskFriendButton.SetActive(false);
			m_RefillButton.SetActive(false);
			
			m_ProgressSlider.value = 1;
		}

		// The forced overlay is built at most once per popup. The flag is set before
		// ShowForceRefill and cleared only after a refill.
		if(PlayerProfile.CurrentEnergyPoints <= 0)
		{
			bool bIsFirstTimeRefillDone = LocalStorage.Instance.GetBool("is_firsttime_refill_done");
			if(!bIsFirstTimeRefillDone && !m_bShowingForceRefill)
			{
				m_bShowingForceRefill = true;
				ShowForceRefill ();
			}
		}
	}

	/// <summary>
	/// Builds the forced first-refill screen. A panel at depth 16 holds a screen-sized tappable
	/// backdrop. A panel at depth 17 holds the moved refill button, a two-line hint 170 units below
	/// it, and an arrow swinging between (310, -190) and (343, -200). The backdrop sprite comes
	/// from the refill button's atlas, and the header's font is reused for the new labels.
	/// </summary>
	private void ShowForceRefill()
	{
		gameObject.SetActive(true);
		m_PopupShadow.SetActive(false);

		UIAtlas refillButtonAtlas = m_RefillButton.GetComponentInChildren<UISprite>().atlas;
		m_RefillButton.SetActive(false);

		GameObject hoverPanelGo = new GameObject ("HoverPanel");
		UIPanel hoverPanelPanel = hoverPanelGo.AddComponent<UIPanel>();
		hoverPanelPanel.depth = 16;
		hoverPanelGo.transform.parent = gameObject.transform;
		hoverPanelGo.transform.localScale = Vector3.one;
		hoverPanelGo.transform.localPosition = Vector3.zero;

		UISprite hoverPanel = NGUITools.AddSprite (hoverPanelGo, refillButtonAtlas, "popupBgTile");
		Vector3 scale = hoverPanel.transform.localScale;
		// Scaled to 2000 so the backdrop covers the screen. Its BoxCollider catches taps aimed at
		// anything behind it.
		scale.x = 2000.0f; scale.y = 2000.0f;
		hoverPanel.transform.localScale = scale;
		hoverPanel.gameObject.AddComponent<BoxCollider>();
		Vector3 pos = hoverPanel.transform.localPosition;
		pos.z = -10.0f;
		hoverPanel.transform.localPosition = pos;


		GameObject header = new GameObject ("RefillButtonPanel");
		UIPanel headerPanel = header.AddComponent<UIPanel>();
		headerPanel.depth = 17;
		header.transform.parent = gameObject.transform;
		header.transform.localScale = Vector3.one;
		header.transform.localPosition = Vector3.zero;


		hoverPanelGo.layer = LayerMask.NameToLayer ("HUD");
		hoverPanel.gameObject.layer = LayerMask.NameToLayer ("HUD");
		header.layer = LayerMask.NameToLayer ("HUD");

		//put refill button above the panel
		m_RefillButton.transform.parent = header.transform;

		pos = m_RefillButton.transform.localPosition;
		pos.z = -20.0f;
		m_RefillButton.transform.localPosition = pos;
		// Reactivated after being moved under the depth-17 panel. It was hidden at the start of
		// this method.
		m_RefillButton.SetActive(true);

		//Add message above refill button
		UIFont refillButtonFont = m_Header.font;
		UILabel headerLable = NGUITools.AddWidget<UILabel>(header);
		headerLable.font = refillButtonFont;
		
		Vector3 vScale = headerLable.transform.localScale;
		vScale.x = vScale.y = 26;
		headerLable.transform.localScale= vScale;
		
		headerLable.text = "Tap now to refill\ninstantly with gems";
		
		pos = m_RefillButton.transform.localPosition;
		pos.y -= 170;
		pos.z = 0.0f;
		headerLable.transform.localPosition = pos;

		//arrow indicating that message is about refill button
		UITexture arrow = NGUITools.AddWidget<UITexture>(gameObject);
		arrow.shader = Shader.Find("Unlit/Transparent");
		arrow.mainTexture = Resources.Load("Textures/Arrow") as Texture2D;
		arrow.transform.parent = header.transform;

		pos = arrow.transform.localPosition;
		pos.x = 310f;
		pos.y = -190.0f;
		pos.z = -20f;
		arrow.transform.localPosition = pos;
		arrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 45.0f);

		//tween position the arrow
		var tweenPosition = arrow.gameObject.AddComponent<TweenPosition>();
		tweenPosition.from = pos;
		tweenPosition.to = new Vector3(343f,-200f,-20f);
		tweenPosition.duration = 0.8f;
		// PingPong makes the 0.8 second tween run back and forth between its two positions without
		// end.
		tweenPosition.style = UITweener.Style.PingPong;
		tweenPosition.Play (true);


		//change text on refill button
		m_RefillNow.text = "Refill for free";

		//message on top of energy icon on refill button
		UILabel gemIconLable = NGUITools.AddWidget<UILabel>(m_RefillButton);
		gemIconLable.font = refillButtonFont;
		vScale = gemIconLable.transform.localScale;
		vScale.x = vScale.y = 30;
		gemIconLable.transform.localScale= vScale;

		gemIconLable.text = "__";
		
		pos = m_GemsCount.transform.localPosition;
		pos.x +=5;
		pos.y += 45;
		gemIconLable.transform.localPosition = pos;

		gemIconLable.depth = 26;
		gemIconLable.color = Color.white;
		gemIconLable.effectStyle = global::UILabel.Effect.Outline;
	}

	/// <summary>
	/// Closes the popup on every pause callback, whether pause is true or false.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		Close();
	}
	#endregion
}

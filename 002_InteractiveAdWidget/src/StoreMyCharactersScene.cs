/*
 * Runs the character store screen. It builds a horizontally scrolled list of character cards and
 * shows a details panel when a card is tapped. Taps on the price button lead to a purchase or an
 * upgrade, and either may first go through popups that convert gems to coins. Start builds the
 * list, and AddEventListeners turns touch on half a second later; card taps before that are
 * ignored. The popup is given this object and a handler name before each Show, and OnPopupCancel
 * is the shared close path. Most steps log an analytics event that carries the scene's viaScene
 * attribute.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class StoreMyCharactersScene : MonoBehaviour
{
	public HudBarScript m_Hud;
	public UIGrid m_CharactersGrid;
	public GameObject m_MyCharacterPrefab;
	public UIPanel m_ClippedPanel;
	public JuneDragablePanel m_CharactersDragablePanel;
	public GameObject m_BackButton;
	public GameObject m_BackgroundTexture;
	
	/// <summary>
	/// Filled by m_CharactersDragablePanel.Populate from m_Characters; its indexes are used as
	/// positions in m_Characters when aligning or centring.
	/// </summary>
	private List<GameObject> m_MyCharactersList;
	/// <summary>
	/// Taken from the background sprite's size and used only to size the clip area in
	/// PopulateScreen.
	/// </summary>
	private Vector3 m_ScreenSize;
	public GameObject m_MyCharactersSection;
	public StoreUICharacterDetails m_CharacterDetails;
	public PopUp m_Popup;
	public GameObject m_SelectButton;
	/// <summary>
	/// Display order: purchased characters come first, with the current character moved to the last
	/// purchased slot. Unpurchased characters follow, in AllCharacters order.
	/// </summary>
	private List<Character> m_Characters;
	/// <summary>
	/// Card last tapped, set by OnCharacterSelect and cleared when the details panel closes; the
	/// select, purchase, upgrade and confirm handlers expect it to be set.
	/// </summary>
	private GameObject m_SelectedCharacterObj;
	public AudioSource m_AudioSource;
	public AudioClip m_CharacterPurchaseSound;
	public GameObject m_Particles;
	
	/// <summary>
	/// Set by PurchaseCharacter and consumed by BackButtonOnTap, so the grid is rebuilt once, after
	/// the details panel closes.
	/// </summary>
	private bool refreshMyCharactersGrid;
	/// <summary>
	/// True when the player had no current character on entry; the first PurchaseCharacter then
	/// shows the tutorial instead of the go-race popup and clears it.
	/// </summary>
	private bool isFirstCharacterPurchase;
	
	/// <summary>
	/// Gate for OnCharacterSelect; it stays false until AddEventListeners runs.
	/// </summary>
	bool m_IsTouchEnabled;
	
	private void Start ()
	{
		m_IsTouchEnabled = false;
		// Cancel on any popup from this scene routes to OnPopupCancel on this object.
		m_Popup.m_ListenerObject = gameObject;
		m_Popup.m_sCancelFunctionName = "OnPopupCancel";
		// Details panel starts hidden; PopulateScreen turns the card section back on.
		m_CharacterDetails.gameObject.SetActive(false);
		m_MyCharactersSection.SetActive(false);
		PopulateScreen();
		
		// Back and select handlers are attached, and card taps enabled, only after 0.5 s, so taps
		// during scene entry do nothing.
		Invoke ("AddEventListeners", 0.5f);
		
		// An empty current character name marks a player who has never bought one.
		if(string.IsNullOrEmpty(PlayerProfile.CurrentCharacterName))
		{
			isFirstCharacterPurchase = true;
		}
		else
		{
			isFirstCharacterPurchase = false;
		}

		m_Hud.Refresh();
		m_Hud.ShowMapIcon();
		
		// Arriving from an offer that unlocked a character shows a congratulation once;
		// characterName is removed so a later Start does not repeat it.
		if(SceneManager.SceneAttributes.ContainsKey("viaScene") 
		&& (string)SceneManager.SceneAttributes["viaScene"] == "Offer"
		&& SceneManager.SceneAttributes.ContainsKey("characterName"))
		{
			string message = string.Format("Congratulations!\nYou successfully unlocked {0} ", SceneManager.SceneAttributes["characterName"]);
			// OK also just closes, since this message needs no action.
			m_Popup.m_sOkFunctionName = "OnPopupCancel";
			m_Popup.Show(message, PopUpType.MessagePopup, null);	
			SceneManager.SceneAttributes.Remove("characterName");
		}
	}
	
	private void AddEventListeners()
	{
		// Clears any other pending invoke of this method.
		CancelInvoke("AddEventListeners");
		
		UIEventListener.Get(m_BackButton).onClick += BackButtonOnTap;
		UIEventListener.Get(m_SelectButton).onClick += SelectButonOnTap;
		
		m_IsTouchEnabled = true;
	}
	
	/// <summary>
	/// Scrolls the panel so card charIndex sits at the left edge, assuming every card is as wide as
	/// this card's BoxCollider. Example: a collider width of 200 and index 3 move the panel to x =
	/// -600 and the clip centre to x = 600.
	/// </summary>
	private void AlignDragpanelTo(int charIndex)
	{
		GameObject cardObject = m_MyCharactersList[charIndex];
		
		Vector3 position = m_CharactersDragablePanel.gameObject.transform.localPosition;
		position = new Vector3(-cardObject.GetComponent<BoxCollider>().size.x*charIndex, position.y, position.z);
		
		m_CharactersDragablePanel.gameObject.transform.localPosition = position;
		
		Vector4 clipRange = m_ClippedPanel.clipRange;
		// Clip offset is the negative of the panel offset, so the visible window stays in place on
		// screen while the cards shift under it.
		clipRange.x = position.x*-1;
		m_ClippedPanel.clipRange = clipRange;
	}
	
	private void PopulateScreen()
	{
		// Clears any pending invoke of this method; Start calls it directly.
		CancelInvoke("PopulateScreen");
		m_MyCharactersSection.SetActive(true);
		
		// Clip area is the full background width and 80% of its height; a 1024x768 background
		// gives 1024x614.4.
		m_ScreenSize = new Vector3(m_BackgroundTexture.GetComponent<UISprite>().width, m_BackgroundTexture.GetComponent<UISprite>().height, 1);
		m_ClippedPanel.clipRange = new Vector4(0, 0, m_ScreenSize.x, m_ScreenSize.y*0.8f);
		
		m_Characters = new List<Character>();
		m_Characters.AddRange(CharacterManager.PurchasedCharacters);
		List<Character> allChars = CharacterManager.AllCharacters;
		// Last purchased slot, where the current character will be placed; it is -1 when nothing
		// is purchased, which skips alignment below.
		int selectedCharIndex = CharacterManager.PurchasedCharacters.Count - 1;
		
		// Example: purchased [A, B, C] with B current becomes [A, C, B], and unpurchased
		// characters stay after them, so B ends up at index 2, which equals selectedCharIndex.
		foreach(Character c in allChars)
		{
			if(!c.IsPurchased)
			{
				m_Characters.Add(c);
			}
			else if(c.Name == PlayerProfile.CurrentCharacterName)
			{
				// Remove then insert moves the current character to the last purchased slot, which
				// is the slot the panel is aligned to.
				m_Characters.Remove(c);
				m_Characters.Insert(selectedCharIndex, c);
			}
		}
		
		m_MyCharactersList = new List<GameObject>();
		
		m_CharactersDragablePanel.Populate(m_MyCharacterPrefab, OnCharacterSelect, m_Characters, JuneDragablePanel.PopulateMyCharacters, m_MyCharactersList);
		
		if(selectedCharIndex >= 0)
		{
			AlignDragpanelTo(selectedCharIndex);
		}
	}
	
	/// <summary>
	/// Rebuilds the cards after a purchase with the same ordering as PopulateScreen. It then
	/// centres on the current character through its CenterOnObject component instead of setting the
	/// panel position directly.
	/// </summary>
	private void RePopulateMyCharactersGrid()
	{
		// Old cards are destroyed and the list cleared before Populate refills the same list.
		foreach(GameObject g in m_MyCharactersList)
		{
			Destroy(g);
		}
		
		m_MyCharactersList.Clear();
		
		m_Characters.Clear();
		m_Characters.AddRange(CharacterManager.PurchasedCharacters);
		List<Character> allChars = CharacterManager.AllCharacters;
		int selectedCharIndex = CharacterManager.PurchasedCharacters.Count - 1;
		
		foreach(Character c in allChars)
		{
			if(!c.IsPurchased)
			{
				m_Characters.Add(c);
			}
			else if(c.Name == PlayerProfile.CurrentCharacterName)
			{
				m_Characters.Remove(c);
				m_Characters.Insert(selectedCharIndex, c);
			}
		}
		
		m_CharactersDragablePanel.Populate(m_MyCharacterPrefab, OnCharacterSelect, m_Characters, JuneDragablePanel.PopulateMyCharacters, m_MyCharactersList);
		
		if(selectedCharIndex >= 0)
		{
			// dragPanel is assigned before CenterOnThis so the card has a panel to move.
			m_MyCharactersList[selectedCharIndex].GetComponent<CenterOnObject>().dragPanel = m_CharactersDragablePanel;
			m_MyCharactersList[selectedCharIndex].GetComponent<CenterOnObject>().CenterOnThis();
		}
	}
	
	/// <summary>
	/// With the details panel open, back closes it and returns to the card list; otherwise it
	/// leaves the scene.
	/// </summary>
	void BackButtonOnTap(GameObject go)
	{
		if(m_CharacterDetails.gameObject.activeInHierarchy)
		{
			// Stops a go-race popup that UpgradeCharacter or PurchaseCharacter may have queued.
			CancelInvoke("ShowGoRaceNowPopup");
			
			m_CharacterDetails.Reset();
			m_SelectedCharacterObj = null;
			m_CharacterDetails.gameObject.SetActive(false);
			m_MyCharactersSection.SetActive(true);
			
			// Rebuild happens at most once per purchase because the flag is cleared right after.
			if(refreshMyCharactersGrid)
			{
				RePopulateMyCharactersGrid();
				refreshMyCharactersGrid = false;
			}
		}
		else
		{
			SceneManager.PopScene(false);
		}
	}
	
	/// <summary>
	/// If the open card's character is not current, makes it current, moves the selected sticker
	/// from the old card to this one and logs the change. In either case it then closes the details
	/// panel through BackButtonOnTap.
	/// </summary>
	void SelectButonOnTap (GameObject go)
	{
		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		if(PlayerProfile.CurrentCharacter.Name != smc.m_Character.Name)
		{
			string oldAvatar = PlayerProfile.CurrentCharacter.Name;
			PlayerProfile.CurrentCharacter = smc.m_Character;
			
			m_SelectButton.SetActive(false);
			
			m_Hud.Refresh();
			
			// Only the first card showing the tag_selected sticker is reset; break ends the
			// search.
			foreach(GameObject cardObject in m_MyCharactersList)
			{
				StoreUIMyCharacter card = cardObject.GetComponent<StoreUIMyCharacter>();
				if(card.m_BuySticker.enabled && card.m_BuySticker.spriteName == "tag_selected")
				{
					card.m_BuySticker.enabled = false;
					card.m_StatusLabel.text = "Select";
					break;
				}
			}
			
			StoreUIMyCharacter selectedCard = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
			selectedCard.m_BuySticker.enabled = true;
			selectedCard.m_BuySticker.spriteName = "tag_selected";
			selectedCard.m_StatusLabel.text = "Selected";
			
			string eventId = "Avatar-Change";
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			// viaScene is read directly here and in the other logging steps, so these paths expect
			// that scene attribute to be present.
			attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
			attributes.Add("AU", smc.m_Character.Name);
			attributes.Add("AO", oldAvatar);
			GameEvents.LogEvent(eventId, attributes);
		}
		BackButtonOnTap(null);
	}
	
	/// <summary>
	/// Fills the details panel from the tapped card and swaps it in for the card list. An
	/// unpurchased character shows an unlock price in gems or coins. A purchased, upgradeable one
	/// shows the upgrade price and animates stars toward the next level; otherwise only selection
	/// is offered. viaValue records which case was shown for the analytics event.
	/// </summary>
	void OnCharacterSelect (GameObject go)
	{
		if(!m_IsTouchEnabled)
		{
			return;
		}
		m_SelectedCharacterObj = go;
		StoreUIMyCharacter smc = go.GetComponent<StoreUIMyCharacter>();
		
		m_CharacterDetails.gameObject.SetActive(true);
		m_MyCharactersSection.SetActive(false);
		m_CharacterDetails.m_PriceButton.SetActive(true);
		m_CharacterDetails.m_Character = smc.m_Character;
		
		m_CharacterDetails.m_CharacterSprite.spriteName = smc.m_Character.CharacterAtlas;
		m_CharacterDetails.m_CharacterSprite.MakePixelPerfect();
		
		// Sprite is first set to native size, then scaled to 80%; 250x300 becomes 200x240, with
		// fractions truncated by the int cast.
		m_CharacterDetails.m_CharacterSprite.width = (int)(m_CharacterDetails.m_CharacterSprite.width * 0.8f);
		m_CharacterDetails.m_CharacterSprite.height = (int)(m_CharacterDetails.m_CharacterSprite.height * 0.8f);
		
		m_CharacterDetails.m_CharacterName.text = string.Format("\"{0}\"", smc.m_Character.Name);
		// Level tag sprite names follow Level_N, so level 3 uses Level_3.
		m_CharacterDetails.m_LevelTag.spriteName = string.Format("Level_{0}", smc.m_Character.CurrentLevel);
		m_CharacterDetails.m_Quote.text = string.Format("\"{0}\"", smc.m_Character.Quote);
		
		m_CharacterDetails.ShowLevelProgress();
		
		// Egg and trap sprites are shown together, and only when the character has an egg atlas.
		if(!string.IsNullOrEmpty(smc.m_Character.EggAtlas))
		{
			m_CharacterDetails.m_TrapSprite.enabled = m_CharacterDetails.m_EggSprite.enabled = true;
			m_CharacterDetails.m_EggSprite.spriteName = smc.m_Character.EggAtlas;
			m_CharacterDetails.m_TrapSprite.spriteName = smc.m_Character.TrapAtlas;
		}
		else
		{
			m_CharacterDetails.m_TrapSprite.enabled = m_CharacterDetails.m_EggSprite.enabled = false;
		}

		string viaValue = "Reselect";
		
		// Screen's select button is offered only for purchased characters with no upgrade pending.
		if(!smc.m_Character.IsPurchased || smc.m_Character.IsUpgradeable)
		{
			m_SelectButton.SetActive(false);
		}
		else
		{
			m_SelectButton.SetActive(true);
		}

		if(!smc.m_Character.IsPurchased)
		{
			m_CharacterDetails.m_UpgradeMessage.text = "Unlock this character\nfor";
			m_CharacterDetails.m_CharacterTag.enabled = true;
			// Gem-only characters get a lock tag and a gem price; the rest get a new tag and a
			// coin price.
			if(smc.m_Character.IsOnlyGemPurchase)
			{
				m_CharacterDetails.m_CharacterTag.spriteName = "tag_lock";
				m_CharacterDetails.m_CurrencyIcon.spriteName = "gem";
				UILabel buttonLabel = m_CharacterDetails.m_PriceButton.GetComponentInChildren<UILabel>();
				int priceInGems = smc.m_Character.Gems;
				buttonLabel.text = priceInGems.ToString();
				viaValue = "Unlock-Premium";
			}
			else
			{
				m_CharacterDetails.m_CharacterTag.spriteName = "tag_new";
				m_CharacterDetails.m_CurrencyIcon.spriteName = "coin";
				UILabel buttonLabel = m_CharacterDetails.m_PriceButton.GetComponentInChildren<UILabel>();
				int priceInCoins = smc.m_Character.Coins;
				buttonLabel.text = priceInCoins.ToString();
				viaValue = "Unlock-New";
			}
		}
		else if(smc.m_Character.IsUpgradeable)
		{
			viaValue = "Upgrade";
			
			m_CharacterDetails.m_CurrencyIcon.spriteName = "coin";
			m_CharacterDetails.m_PriceButton.SetActive(true);
			UILabel buttonLabel = m_CharacterDetails.m_PriceButton.GetComponentInChildren<UILabel>();
			int priceInCoins = smc.m_Character.UpgradeCoins;
			buttonLabel.text = priceInCoins.ToString();
			
			m_CharacterDetails.m_UpgradeMessage.text = string.Format("Upgrade your character\nto Level {0}.", smc.m_Character.UpgradeToLevel);
			
			// Lights stars one at a time from the current level up to UpgradeToLevel.
			m_CharacterDetails.ShowNextUpgradeTransition();
			
			if(PlayerProfile.CurrentCharacter.Name == smc.m_Character.Name)
			{
				m_CharacterDetails.m_CharacterTag.enabled = true;
				m_CharacterDetails.m_CharacterTag.spriteName = "tag_selected";
			}
			else
			{
				m_CharacterDetails.m_CharacterTag.enabled = false;
			}
		}
		else
		{
			viaValue = "Reselect";
			m_CharacterDetails.m_PriceButton.SetActive(false);
			if(PlayerProfile.CurrentCharacter.Name == smc.m_Character.Name)
			{
				m_CharacterDetails.m_UpgradeMessage.text = "I am ready to race!";
				m_CharacterDetails.m_CharacterTag.enabled = true;
				m_CharacterDetails.m_CharacterTag.spriteName = "tag_selected";
			}
			else
			{
				m_CharacterDetails.m_UpgradeMessage.text = "Select this character\nto play.";
				m_CharacterDetails.m_CharacterTag.enabled = false;
			}
		}
		
		string eventId = "Shop-b2-{0}-aTap";
		// Character name is passed as a separate key alongside the id.
		string eventKey = smc.m_Character.Name;
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
		attributes.Add("ET", "Coin");
		// EN is the character's coin unlock price, whichever case was shown.
		attributes.Add("EN", smc.m_Character.Coins.ToString());
		attributes.Add("TYPE", viaValue);
		GameEvents.LogEvent(eventId, eventKey, attributes);
	}
	
	/// <summary>
	/// Upgrades at once when the player has enough coins. Otherwise it offers to buy the shortfall
	/// with gems and leaves the rest to OnCoinsPurchaseConfirm. Example: an upgrade cost of 500
	/// with 320 coins offers 180 coins at MonetaryExchange's gem rate.
	/// </summary>
	public void UpgradeCharacterTap()
	{
		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		
		if(PlayerProfile.Coins < smc.m_Character.UpgradeCoins)
		{
			int offerredCoins = smc.m_Character.UpgradeCoins - PlayerProfile.Coins;
			int purchaseCostInGems = MonetaryExchange.Convert("Coin", "Gems", offerredCoins);
			
			string buttonText = string.Format("You need more coins.\n\nBuy {0} coins for {1} gems?", offerredCoins, purchaseCostInGems);
			// Unlike PurchaseCharacterTap, this path does not set m_IsCharacterPurchase on the
			// popup.
			m_Popup.m_sOkFunctionName = "OnCoinsPurchaseConfirm";
			m_Popup.Show(buttonText, PopUpType.GemsPurchasePopup, purchaseCostInGems.ToString());
			
			string eventId = "Avatar-Upgrade-Tap";
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
			attributes.Add("AU", smc.m_Character.Name);
			attributes.Add("ET", "Gems");
			attributes.Add("EN", purchaseCostInGems.ToString());
			GameEvents.LogEvent(eventId, attributes);
			
			eventId = "Store-InsufficientCoins-Tap";
			attributes = new Dictionary<string, string>();
			attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
			attributes.Add("ET", "Coin");
			attributes.Add("EN", offerredCoins.ToString());
			GameEvents.LogEvent(eventId, attributes);
		}
		else
		{
			UpgradeCharacter();
		}
	}
	
	/// <summary>
	/// Applies the upgrade through Store, then moves the details panel and the tapped card to the
	/// new level, refreshes the HUD and plays sound and particles. The card is updated in place, so
	/// refreshMyCharactersGrid is not set.
	/// </summary>
	void UpgradeCharacter()
	{
		Store.UpgradeCharacter(m_CharacterDetails.m_Character);
			
		m_CharacterDetails.StopStarsAnimation();
		// Level is read after Store.UpgradeCharacter so the tag shows the new level.
		m_CharacterDetails.m_LevelTag.spriteName = string.Format("Level_{0}", m_CharacterDetails.m_Character.CurrentLevel);
		m_CharacterDetails.m_PriceButton.SetActive(false);
		m_CharacterDetails.m_SelectButton.SetActive(false);
		m_CharacterDetails.m_UpgradeMessage.text = "I am ready to race!";
		
		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		smc.m_Level.spriteName = string.Format("Level_{0}", m_CharacterDetails.m_Character.CurrentLevel);
		
		smc.m_StatusButtonBG.spriteName = "green_button";
		if(PlayerProfile.CurrentCharacter.Name == smc.m_Character.Name)
		{
			smc.m_StatusLabel.text = "Selected";
		}
		else
		{
			smc.m_StatusLabel.text = "Select";
		}
		
		m_Hud.Refresh();
		m_SelectButton.SetActive(true);
		
		if(GameManager.Instance.m_bSoundFXOn)
		{
			m_AudioSource.PlayOneShot(m_CharacterPurchaseSound);
		}
		
		ShowCharacterParticleAnimation();
		
		string eventId = "Avatar-Upgrade-Success";
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
		attributes.Add("AU", m_CharacterDetails.m_Character.Name);
		attributes.Add("ET", "Coin");
		attributes.Add("EN", m_CharacterDetails.m_Character.UpgradeCoins.ToString());
		GameEvents.LogEvent(eventId, attributes);

		// When the store was opened for an upgrade, the go-race popup follows 0.4 s later;
		// BackButtonOnTap cancels it if the panel is closed first.
		if (SceneManager.SceneAttributes.ContainsKey("viaScene") && (string)SceneManager.SceneAttributes["viaScene"] == "CharUpgrade")
		{
			Invoke("ShowGoRaceNowPopup", 0.4f);
		}
	}

	/// <summary>
	/// Picks the currency by level: a character whose CurrentLevel is at most the current zone
	/// number costs coins, otherwise gems, so level 3 in zone 2 costs gems. Coins buy at once; gems
	/// need a confirm popup. A shortfall in either leads to an offer popup. m_IsCharacterPurchase
	/// marks these popups so a cancel is counted.
	/// </summary>
	public void PurchaseCharacterTap()
	{
		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		Character selChar = smc.m_Character;
		
		if(selChar.CurrentLevel <= ZoneManager.CurrentZoneNumber)
		{
			if(PlayerProfile.Coins >= selChar.Coins)
			{
				PurchaseCharacter();
			}
			else
			{
				// Shortfall example: a price of 1000 with 750 coins offers 250 coins.
				int offerredCoins = selChar.Coins - PlayerProfile.Coins;
				int purchaseCostInGems = MonetaryExchange.Convert("Coin", "Gems", offerredCoins);
				
				string buttonText = string.Format("You need more coins.\n\nBuy {0} coins for {1} gems?", offerredCoins, purchaseCostInGems);
				m_Popup.m_sOkFunctionName = "OnCoinsPurchaseConfirm";
				m_Popup.m_IsCharacterPurchase = true;
				m_Popup.Show(buttonText, PopUpType.GemsPurchasePopup, purchaseCostInGems.ToString());
				
				string eventId = "Store-InsufficientCoins-Tap";
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
				attributes.Add("ET", "Coin");
				attributes.Add("EN", offerredCoins.ToString());
				GameEvents.LogEvent(eventId, attributes);
			}
		}
		else
		{
			if(PlayerProfile.CurrentGems >= selChar.Gems)
			{
				m_Popup.m_sOkFunctionName = "OnCharacterPurchaseUsingGemsConfirm";
				m_Popup.m_IsCharacterPurchase = true;
				m_Popup.Show("Are you sure you want to buy this character?", PopUpType.GemsPurchasePopup, selChar.Gems.ToString());
			}
			else
			{
				m_Popup.m_sOkFunctionName = "OnGemsPurchaseConfirm";
				m_Popup.m_IsCharacterPurchase = true;
				// Example: a price of 50 gems with 20 held asks for 30 more.
				m_Popup.Show(string.Format("Out of gems.\n\nYou need to purchase {0} more gems.", (selChar.Gems - PlayerProfile.CurrentGems)), PopUpType.StandardPopup, "Get Gems");
				
				string eventId = "Store-InsufficientGems-Tap";
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
				attributes.Add("ET", "Gems");
				attributes.Add("EN", (selChar.Gems - PlayerProfile.CurrentGems).ToString());
				if(smc.m_Character.IsOnlyGemPurchase)
					attributes.Add("Type", "Unlock-Premium");
				else
					attributes.Add("Type", "Unlock-New");
				GameEvents.LogEvent(eventId, attributes);
			}

		}
	}

	/// <summary>
	/// Purchases the character.
	/// </summary>
	void PurchaseCharacter()
	{
		// Captured before CurrentCharacter changes so the Avatar-Change event can report the
		// previous character; InitialSelection is reported when there was none.
		string oldAvatar = string.IsNullOrEmpty(PlayerProfile.CurrentCharacterName) ? "InitialSelection" : PlayerProfile.CurrentCharacterName;

		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		Character newChar = smc.m_Character;

		// Store.Purchase runs first, then the new character becomes current.
		Store.Purchase(newChar);
		PlayerProfile.CurrentCharacter = newChar;
		
		m_CharacterDetails.m_PriceButton.SetActive(false);
		m_CharacterDetails.m_SelectButton.SetActive(false);
		m_CharacterDetails.m_UpgradeMessage.text = "I am ready to race!";
		
		if(GameManager.Instance.m_bSoundFXOn)
		{
			m_AudioSource.PlayOneShot(m_CharacterPurchaseSound);
		}
		
		m_Hud.Refresh();
		// Grid rebuild waits until the details panel is closed.
		refreshMyCharactersGrid = true;
		
		m_SelectButton.SetActive(true);
		
		ShowCharacterParticleAnimation();
		
		AchievementManager.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER",true);
		
		string eventId = "Shop-b2-{0}-bPurchase";
		string eventKey = newChar.Name;
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
		attributes.Add("ET", "Coin");
		attributes.Add("EN", newChar.Coins.ToString());
		GameEvents.LogEvent(eventId, eventKey, attributes);

		eventId = "Avatar-Change";
		attributes = new Dictionary<string, string>();
		attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
		attributes.Add("AU", smc.m_Character.Name);
		attributes.Add("AO", oldAvatar);
		GameEvents.LogEvent(eventId, attributes);

		// First purchase shows the tutorial and skips the go-race popup for this call.
		if(isFirstCharacterPurchase)
		{
			isFirstCharacterPurchase = false;
			ShowFirstCharacterPurchaseTutorial();
		}
		else if (SceneManager.SceneAttributes.ContainsKey("viaScene") && (string)SceneManager.SceneAttributes["viaScene"] == "CharUpgrade")
		{
			Invoke("ShowGoRaceNowPopup", 0.4f);
		}
	}
	
	/// <summary>
	/// Activates the particle root, then restarts each child ParticleSystem so a repeated purchase
	/// replays the effect.
	/// </summary>
	private void ShowCharacterParticleAnimation()
	{
		m_Particles.SetActive(true);
		
		foreach (ParticleSystem ps in m_Particles.GetComponentsInChildren<ParticleSystem>()) 
		{
			ps.Play();
		}
	}
		
	/// <summary>
	/// Purchase runs before OnPopupCancel, which closes the popup; the purchase is confirmed, so no
	/// cancel is counted.
	/// </summary>
	void OnCharacterPurchaseUsingGemsConfirm()
	{
		PurchaseCharacter();
		m_Popup.m_IsCharacterPurchase = false;
		OnPopupCancel();
	}
	
	/// <summary>
	/// Closes the popup; m_IsCharacterPurchase still decides whether a cancel is counted.
	/// </summary>
	void OnCharacterUnlockConfirm()
	{
		OnPopupCancel();
	}
	
	/// <summary>
	/// Buy coins from gems.
	/// </summary>
	void OnCoinsPurchaseConfirm()
	{
		// Flag is cleared before closing so accepting the offer is not counted as a cancel.
		m_Popup.m_IsCharacterPurchase = false;
		OnPopupCancel();
		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		int offerredCoins = 0;
		// A purchased character means the offer covered an upgrade, otherwise the unlock price;
		// the shortfall is recomputed from the current coin balance.
		if(smc.m_Character.IsPurchased)
		{
			offerredCoins = smc.m_Character.UpgradeCoins - PlayerProfile.Coins;
		}
		else
		{
			offerredCoins = smc.m_Character.Coins - PlayerProfile.Coins;
		}
		
		int purchaseCostInGems = MonetaryExchange.Convert("Coin", "Gems", offerredCoins);
		
		// If gems cannot cover the converted cost, the get-gems popup replaces this one and
		// nothing is bought.
		if(purchaseCostInGems > PlayerProfile.CurrentGems)
		{
			m_Popup.m_sOkFunctionName = "OnGemsPurchaseConfirm";
			m_Popup.Show(string.Format("Out of gems.\n\nYou need to purchase {0} more gems.", (purchaseCostInGems - PlayerProfile.CurrentGems)), PopUpType.StandardPopup, "Get Gems");
			string eventId = "Store-InsufficientGems-Tap";
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
			attributes.Add("ET", "Gems");
			attributes.Add("EN", (purchaseCostInGems - PlayerProfile.CurrentGems).ToString());
			GameEvents.LogEvent(eventId, attributes);
			return;
		}

		// Coins are bought before the upgrade or purchase runs, so that step is paid from them.
		MonetaryExchange.Buy("Coin", offerredCoins);

		if(smc.m_Character.IsPurchased)
		{
			UpgradeCharacter();
		}
		else
		{
			PurchaseCharacter();
		}
		
		m_Hud.Refresh();
		
		string buyEventId = "Store-InsufficientCoins-Buy";
		Dictionary<string, string> buyAttributes = new Dictionary<string, string>();
		buyAttributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
		buyAttributes.Add("ET", "Coin");
		buyAttributes.Add("EN", offerredCoins.ToString());
		buyAttributes.Add("CL", PlayerProfile.CurrentCharacterLevel.ToString());
		GameEvents.LogEvent(buyEventId, buyAttributes);
	}
	
	/// <summary>
	/// Buy Gems from Finance Screen
	/// </summary>
	void OnGemsPurchaseConfirm()
	{
		// Pushes the in-app store scene over this one, then closes the popup through
		// OnPopupCancel. A popup still marked m_IsCharacterPurchase is therefore counted as a
		// cancel.
		GameManager.Instance.ChangeGameState(GameState.Menu);
		SceneManager.PushScene("StoreInAppItemsScene", true);
		OnPopupCancel();
		
		StoreUIMyCharacter smc = m_SelectedCharacterObj.GetComponent<StoreUIMyCharacter>();
		int offerredCoins = smc.m_Character.UpgradeCoins - PlayerProfile.Coins;
		int purchaseCostInGems = MonetaryExchange.Convert("Coin", "Gems", offerredCoins);

		string eventId = "Store-InsufficientGems-Buy";
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("VIA", SceneManager.SceneAttributes["viaScene"].ToString());
		attributes.Add("ET", "Gems");
		attributes.Add("EN", purchaseCostInGems.ToString());
		if(smc.m_Character.IsOnlyGemPurchase)
			attributes.Add("Type", "Unlock-Premium");
		else
			attributes.Add("Type", "Unlock-New");
		GameEvents.LogEvent(eventId, attributes);
	}
	
	/// <summary>
	/// Shows the go race now pop.
	/// </summary>
	private void ShowGoRaceNowPopup()
	{
		CancelInvoke("ShowGoRaceNowPopup");
		// OK leads to OnGoRaceNowConfirm, which returns to ZoneSelectionScene.
		m_Popup.m_sOkFunctionName = "OnGoRaceNowConfirm";
		m_Popup.Show("Let's go race with your upgraded character", PopUpType.StandardPopup, null);
	}
	
	/// <summary>
	/// Raises the go race now confirm event.
	/// </summary>
	void OnGoRaceNowConfirm()
	{
		SceneManager.PopSceneTo("ZoneSelectionScene", true);
	}
	
	/// <summary>
	/// Shared close path for popups. It adds one to CharacterPurchaseCancelCount only when the
	/// popup is marked as a character purchase, and clears the mark.
	/// </summary>
	void OnPopupCancel()
	{
		if(m_Popup.m_IsCharacterPurchase)
		{
			CharacterManager.CharacterPurchaseCancelCount++;
			m_Popup.m_IsCharacterPurchase = false;
		}
		
		m_Popup.Close();
	}
	
	/// <summary>
	/// Loads the tutorial prefab from Resources and parents it under this scene at unit scale and z
	/// -200. It then starts its after-purchase sequence. It always returns true, and
	/// PurchaseCharacter ignores the result.
	/// </summary>
	private bool ShowFirstCharacterPurchaseTutorial()
	{
		GameObject tutorialPrefab = (GameObject)Resources.Load("Prefabs/TutorialPrefab");
		GameObject tutorial = (GameObject)Instantiate(tutorialPrefab, tutorialPrefab.transform.localPosition, Quaternion.identity);
		tutorial.transform.parent = this.gameObject.transform;
		tutorial.transform.localScale = new Vector3(1,1,1);
		tutorial.transform.localPosition = new Vector3(0,0,-200);
		
		tutorial.SetActive(true);
		tutorial.GetComponent<FirstTimeTutorialScript>().ShowAfterCharacterPurchaseTutorial();
		return true;
	}
}

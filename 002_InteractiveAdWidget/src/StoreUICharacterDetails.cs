/*
 * Drives the character details panel. It holds the widgets that the store scene fills, and it
 * sends price-button taps to the StoreMyCharactersScene on m_Target. It also draws level stars,
 * attribute bars and a level slider. ShowLevelProgress sets the static view for m_Character, and
 * ShowNextUpgradeTransition then lights stars one by one up to the upgrade level.
 * StopStarsAnimation and Reset end that animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreUICharacterDetails : MonoBehaviour
{
	public GameObject m_Target;
	public Character m_Character = null;
	
	public UISprite m_CharacterSprite;
	public UILabel m_CharacterName;
	public UISprite m_LevelTag;
	public UILabel m_Quote;
	public UILabel m_UpgradeMessage;
	
	public UISprite m_TrapSprite;
	public UISprite m_EggSprite;
	
	public UISprite m_CurrencyIcon;
	public UISlider m_UpgradeSlider;
	
	public GameObject m_PriceButton;
	public GameObject m_SelectButton;
	
	public UISprite m_CharacterTag;
	private int currentStarsCount;
	public List<UISprite> m_CharacterLevels;
	
	void Start ()
	{
		UIEventListener.Get(m_PriceButton).onClick += BuyButtonOnTap;
		EventDelegate.Add(m_UpgradeSlider.onChange, OnSliderChange);
	}
	
	/// <summary>
	/// Purchased characters go to the upgrade flow, others to the unlock purchase.
	/// </summary>
	void BuyButtonOnTap (GameObject go)
	{
		if(m_Target != null)
		{
			if(m_Character.IsPurchased)
			{
				m_Target.GetComponent<StoreMyCharactersScene>().UpgradeCharacterTap();
			}
			else
			{
				m_Target.GetComponent<StoreMyCharactersScene>().PurchaseCharacterTap();
			}
		}
	}

	/// <summary>
	/// Shows the level progress.
	/// </summary>
	public void ShowLevelProgress()
	{
		m_UpgradeSlider.enabled = true;
		// Star animation counts up from this value.
		currentStarsCount = m_Character.CurrentLevel;
		
		int starCount = 0;
		foreach(UISprite sprite in m_CharacterLevels)
		{
			if (starCount < m_Character.CurrentLevel )
			{
				sprite.spriteName = "Orange_star";
			}
			else
			{
				sprite.spriteName = "Gray_star";
			}
			
			starCount++;
		}

		// Each attribute row shows its attribute's rating at the character's level.
		foreach(StoreUICharacterAttribute attribute in GetComponentsInChildren<StoreUICharacterAttribute>())
		{
			// Reflection reads the CharacterAttributeSummary field named by m_sAttributeName, so
			// each name must match a field exactly and hold an int.
			attribute.SetProgress((int)typeof(CharacterAttributeSummary).GetField(attribute.m_sAttributeName).GetValue(m_Character.CurrentAttributes.Summary));
		}

		if(m_Character.CurrentLevel == 1)
		{
			m_UpgradeSlider.sliderValue = 0;
		}
		else
		{
			// Slider moves in fifths per level above 1; level 3 gives (3-1)/5 = 0.4.
			m_UpgradeSlider.sliderValue = (((float)m_Character.CurrentLevel - 1) / 5);
		}
	}
	
	/// <summary>
	/// Show Star upgrade transition
	/// </summary>
	public void ShowNextUpgradeTransition()
	{
		// First star after 0.5 s, then one every 0.2 s.
		InvokeRepeating("IncrementStars", 0.5f, 0.2f);
	}
	
	private void IncrementStars()
	{
		// Stops once the count reaches UpgradeToLevel. Otherwise, going from 2 to 3 lights
		// m_CharacterLevels[2] and sets the slider to 0.4.
		if(currentStarsCount == m_Character.UpgradeToLevel)
		{
			CancelInvoke("IncrementStars");
		}
		else
		{
			currentStarsCount ++;
			UISprite sprite = m_CharacterLevels[currentStarsCount - 1];
			sprite.GetComponent<TweenScale>().Play(true);
			sprite.spriteName = "Orange_star";
			
			m_UpgradeSlider.sliderValue = (((float)currentStarsCount - 1) / 5);
		}
	}
	
	public void Reset()
	{
		// ShowLevelProgress sets the count again before the next animation.
		currentStarsCount = 0;
		m_UpgradeSlider.enabled = true;
		StopStarsAnimation();
	}
	
	public void StopStarsAnimation()
	{
		CancelInvoke("IncrementStars");
		foreach(UISprite sprite in m_CharacterLevels)
		{
			// Disables each star's TweenScale so a star in mid-tween stops scaling.
			sprite.GetComponent<TweenScale>().enabled = false;
		}
	}
	
	private void OnSliderChange()
	{
	
	}
}

/*
 * Holds one character card's widgets and character; the store scene reads and changes these
 * directly on select, upgrade and purchase.
 */
using UnityEngine;

public class StoreUIMyCharacter : MonoBehaviour
{
	public UILabel m_AvatarName;
	public UISprite m_Level;
	public Character m_Character = null;
	public UISprite m_CharacterSprite;
	
	public UISprite m_BuySticker;
	
	public GameObject m_StatusButton;
	public UISprite m_StatusButtonBG;
	public UILabel m_StatusLabel;
}

/*
 * Holds references to the widgets that display one in-app store item.
 */
using UnityEngine;

public class StoreUIInAppItemDetails : MonoBehaviour
{
	public StoreItem m_StoreItem = null;
	public UILabel m_HeaderLabel = null;
	public UISprite m_ItemIconSprite = null;
	public UILabel m_QuantityLabel = null;
	public UILabel m_PriceLabel = null;
}

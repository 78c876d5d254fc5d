/*
 * Holds the references for one checkable row in the gift popup, together with the friend or gift
 * that the row stands for.
 */
using UnityEngine;

public class GiftItem : MonoBehaviour 
{
	public UIToggle m_CheckBox;
	public GameObject m_ProfilePic;
	public UILabel m_FriendsName;
	public UILabel m_Details;
	public FacebookFriend m_FacebookFriend;
	public Gift m_Gift;
}

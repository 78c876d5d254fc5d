/*
 * Holds a challenge row's tick, text, award and response widgets.
 */
using UnityEngine;

public class UIChallengeItem : MonoBehaviour
{
	public UISprite m_TickMark;
	public UILabel m_ChallengeText;
	public UILabel m_AwardCount;
	public UISprite m_AwardIcon;
	public UILabel m_ChallengeResponse; 
}

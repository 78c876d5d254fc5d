using UnityEngine;

/// <summary>
/// The race HUD's notice of a challenge completed during the race: it shows the challenge's description,
/// then hides itself after m_fDisplayTime seconds.
/// </summary>
public class ChallengeNotificationScript : MonoBehaviour
{
	public UILabel m_ChallengeText;
	public float m_fDisplayTime = 3f;

	public void ShowChallenge(ChallengeInfo challengeInfo)
	{
		m_ChallengeText.text = challengeInfo.Description;
		CancelInvoke("Hide");
		Invoke("Hide", m_fDisplayTime);
	}

	void Hide()
	{
		gameObject.SetActive(false);
	}
}

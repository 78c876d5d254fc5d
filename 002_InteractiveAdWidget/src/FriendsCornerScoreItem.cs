/*
 * Fills one friends-list row from a FacebookFriend. Name, trophies, zone number and profile
 * picture are always set, while race statistics appear only when all of them are available.
 */
using UnityEngine;

public class FriendsCornerScoreItem : MonoBehaviour 
{
	public UILabel m_PlayerName;
	public UILabel m_TrophiesCount;
	public UILabel m_RacesCount;
	public UILabel m_HitsCount;
	public UILabel m_WinPercentage;
	public UILabel m_DeathsCount;
	public UILabel m_ZoneNumber;
	public GameObject m_ProfilePic;

	public GameObject m_Overlay;

	public UISprite m_DeathSprite;
	public UISprite m_HitSprite;

	// Use this for initialization
	void Start () 
	{
	
	}

	public void ShowScoreFor(FacebookFriend friend)
	{
		m_PlayerName.text = friend.FirstName;
		m_TrophiesCount.text = friend.Trophies.ToString ();

		// Stats arrive as strings. If any of them equals "NA", every stat label and the hit and
		// death icons are hidden and the overlay is shown. Otherwise they are formatted, so
		// RacesPlayed 12 gives "12 Races" and WinPercentage 40 gives "Win : 40%".
		if ("NA" == friend.RacesPlayed || "NA" == friend.RacesWon || "NA" == friend.TotalHits || 
			"NA" == friend.WinPercentage || "NA" == friend.TotalDeaths)
		{
			m_RacesCount.enabled = false;
			m_HitsCount.enabled = false;
			m_WinPercentage.enabled = false;
			m_DeathsCount.enabled = false;

			m_DeathSprite.enabled = false;
			m_HitSprite.enabled = false;

			m_Overlay.SetActive(true);
		}
		else
		{
			m_RacesCount.text = string.Format ("{0} Races",friend.RacesPlayed);
			m_HitsCount.text = string.Format ("{0} Hits",friend.TotalHits);
			m_WinPercentage.text = string.Format ("Win : {0}%",friend.WinPercentage);
			m_DeathsCount.text = string.Format ("{0} Deaths",friend.TotalDeaths);
		}

		m_ZoneNumber.text = friend.ZoneNumber.ToString ();
		m_ProfilePic.GetComponent<ImageDownloader>().ShowImageFromURL( friend.ImageURL);
	}
}

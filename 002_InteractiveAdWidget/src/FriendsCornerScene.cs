/*
 * Shows the friends' score list. Start shows the loader and requests friend scores.
 * OnFriendsScoreReceive hides the loader, then either fills the scrolling grid with one
 * m_ScorePrefab item per friend or shows the no-friends message.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendsCornerScene : MonoBehaviour 
{
	public GameObject m_BackButton;
	public GameObject m_ScorePrefab;

	public UIPanel m_ClippedPanel; //clipper for scroll view
	public JuneDragablePanel m_ScoresDragablePanel;
	public UIGrid m_ScoresGrid; //scroll view

	public GameObject m_Loader;
	public UILabel m_NoFriendsFoundMessage;
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(m_BackButton).onClick += OnBackSelect;

		m_Loader.SetActive(true);
		m_NoFriendsFoundMessage.gameObject.SetActive(false);

		SocialManager.GetFriendsCorner (OnFriendsScoreReceive);
	}

	#region on button events
	private void OnBackSelect(GameObject go)
	{
		SceneManager.PopScene (false);
	}
	#endregion

	private void OnFriendsScoreReceive(List<FacebookFriend> friends)
	{
		m_Loader.SetActive(false);

		// A null list is treated the same as an empty one.
		if (friends != null && friends.Count > 0)
		{
			m_ScoresGrid.gameObject.SetActive(true);
			m_ScoresDragablePanel.Populate<FacebookFriend>(m_ScorePrefab, OnScoreSelect, friends, JuneDragablePanel.PopulateFriendsScore, null);
		}
		else
		{
			m_NoFriendsFoundMessage.gameObject.SetActive(true);
		}
	}

	private void OnScoreSelect(GameObject go)
	{

	}
}

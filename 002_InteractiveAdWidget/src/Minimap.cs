/*
 * Shows race progress on a slider, with one thumb sprite per racer, and ranks the racers. Racers
 * arrive through the spawn and ghost messages. In multiplayer, PopulatePlayerList waits 2 seconds,
 * builds their thumbs and records their starting distances, then sets m_bFirstUpdate. From then
 * on, Update sorts racers by their remaining x distance to m_WinningPoint and moves each thumb by
 * its progress. PositionUpdate then assigns ranks in sorted order. m_PlayersList,
 * m_OriginalPlayerList and m_OriginalDistances are index-parallel: registration appends to the
 * first two, and unregistering removes the same index from all three.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Minimap : MonoBehaviour {
	
	#region Variables
	public GameObject m_ThumbSpritePrefab;
	
	public float m_MinimapUpdateInterval;

	public Transform m_MinimapBackground;
	public Transform m_LeftSprite;
	public Transform m_RightSprite;
	
	public UISlider m_UISlider;	
	#endregion
	
	#region private variables
	private int		m_iCount;
   	
	 
	private float	m_LengthOfMiniMap;
	public float	m_fOffset;
	#endregion
	
	public Transform m_WinningPoint;
	
	[HideInInspector]
	public Dictionary<System.Guid , Transform> m_ThumbsList = new Dictionary<System.Guid, Transform>();
	

	#region PlayerList
	private List<PlayerController> m_PlayersList = new List<PlayerController>();
	#endregion

	/// <summary>
	/// One tuple per racer. First starts at float.MaxValue, and Update overwrites it with the
	/// current distance before placing this same tuple object into m_PlayerPositions.
	/// </summary>
	private List<Tuple<float, PlayerController>> m_OriginalPlayerList = new List<Tuple<float, PlayerController>>();
	/// <summary>
	/// Starting distances, index-parallel with m_PlayersList, filled by GetOriginalDistances and then by
	/// each racer registering later.
	/// </summary>
	private List<float> m_OriginalDistances = new List<float>();
	/// <summary>
	/// Rebuilt on every Update in ascending remaining distance, so index 0 is the leader.
	/// </summary>
	private List<Tuple<float, PlayerController>> m_PlayerPositions = new List<Tuple<float, PlayerController>>();

	public bool m_bFirstUpdate;

	public static Minimap instance;

	int m_iPlayerRank;

	public Transform[] m_PosArray;

	public bool m_bDirty;

	void Awake()
	{
		instance = this;
		
		Messenger.AddListener<GameObject>("PlayerSpawnComplete" , PlayerSpawnComplete);
		Messenger.AddListener<GameObject>("RegisterGhost" , RegisterGhost);
		Messenger.AddListener<GameObject>("RegisterWinningPoint" , RegisterWinningPoint);
		
		m_iCount = 1;
		// One slider is shared by all racers; UpdateMinimap swaps its thumb to whichever racer is
		// being drawn.
		m_UISlider = GetComponent<UISlider>();
	}

	void Start()
	{
		if(GameManager.Instance.m_GameMode == GameMode.Multiplayer)
		{
			// In other modes the list is populated only when PopulateMinimap is called.
			StartCoroutine("PopulatePlayerList");
		}
	}
	
	/// <summary>
	/// Points the shared slider at this racer's thumb and puts the thumb at local x = progress *
	/// 800, so a progress of 0.25 gives x 200. A racer with no thumb yet is skipped.
	/// </summary>
	void UpdateMinimap(System.Guid playerId, float progress)
	{
		Transform t;
		if (m_ThumbsList.TryGetValue(playerId, out t))
		{
			m_UISlider.thumb = t;
			m_UISlider.value = progress ;
			m_UISlider.thumb.localPosition = new Vector3(progress * 800, m_UISlider.thumb.localPosition.y, m_UISlider.thumb.localPosition.z);
		}
	}
	
	
	
	void Update()
	{
		if (m_bFirstUpdate)
		{
			m_PlayerPositions.Clear();
			for (int i = 0; i < m_PlayersList.Count; ++i)
			{
				if (null == m_PlayersList[i])
				{
					continue;
				}

				Vector3 pPos = m_PlayersList[i].transform.position;
				// This is positive while the racer is left of the winning point and negative once
				// past it.
				float pDist = m_WinningPoint.position.x -  pPos.x;
				int pIndex = 0;
				// Skips entries whose distance is at most pDist, so ties keep registration order.
				// For example, with [3, 8] already stored and pDist 5, the index is 1.
				for (int j = 0; j < m_PlayerPositions.Count; j++)
				{
					if (m_PlayerPositions[j].First > pDist)
					{
						break;
					}

					pIndex++;
				}
				Tuple<float, PlayerController> t = m_OriginalPlayerList[i];
				t.First = pDist;
				if (pIndex >= m_PlayerPositions.Count)
				{
					m_PlayerPositions.Add(t);
				}
				else
				{
					m_PlayerPositions.Insert(pIndex, t);
				}
				// A start of 100 and a current distance of 40 give 1 - 0.4 = 0.6. The clamp holds
				// the value at 0 behind the start and at 1 past the winning point.
				float progress = Mathf.Clamp(1 - (pDist / m_OriginalDistances[i]), 0f, 1f);
				UpdateMinimap(m_PlayersList[i].m_iPlayerID, progress);

			}

			PositionUpdate();
		}
	}

	/// <summary>
	/// The rank is the sorted index + 1. Only a racer tagged "Player" that has not finished reports
	/// its rank to the HUD.
	/// </summary>
	void PositionUpdate()
	{
		for (int i = 0; i < m_PlayerPositions.Count; i++)
		{
			if (m_PlayersList[i] == null || m_PlayerPositions[i] == null || m_PlayerPositions[i].Second == null)
			{
				continue;
			}

			m_PlayerPositions[i].Second.m_iPlayerCurrentRank = i + 1;
			if (m_PlayerPositions[i].Second.tag == "Player" && !m_PlayerPositions[i].Second.FinishedRace)
			{
				//Update current rank or HUD
				m_iPlayerRank = i + 1;
				HUDManager.Instance.UpdatePlayerRank(i + 1);
			}
		}
	}

	IEnumerator PopulatePlayerList()
	{
		// Only racers registered by the end of this wait get a thumb.
		yield return new WaitForSeconds(2);
		foreach (PlayerController player in m_PlayersList)
		{
			if (null != m_ThumbSpritePrefab)
			{
				GameObject  go = Instantiate(m_ThumbSpritePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				go.name = player.name;
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = m_ThumbSpritePrefab.transform.localScale;
				go.GetComponent<UISprite>().width = m_ThumbSpritePrefab.GetComponent<UISprite>().width;
				go.GetComponent<UISprite>().height = m_ThumbSpritePrefab.GetComponent<UISprite>().height;
				go.GetComponent<UISprite>().spriteName = player.m_sCharacterName;
				// Dictionary.Add throws on a duplicate id, including when this coroutine runs
				// twice.
				m_ThumbsList.Add(player.m_iPlayerID, go.transform);
			}
		}
		m_PosArray = new Transform[m_PlayersList.Count];
		GetOriginalDistances();
		// Enables Update's ranking; later registrations take their starting distance at once.
		m_bFirstUpdate = true;
	}

	public void PopulateMinimap(GameObject sender)
	{
		StartCoroutine("PopulatePlayerList");
	}

	#region Delegate Function Calls
	void PlayerSpawnComplete(GameObject player)
	{
		// A missing PlayerController adds a null, which Update skips.
		PlayerController pController = player.GetComponent<PlayerController>();
		m_PlayersList.Add(pController);
		m_OriginalPlayerList.Add(new Tuple<float, PlayerController>(float.MaxValue, pController));
		// Once the starting distances are taken, a racer joining later takes its own from here.
		if (m_bFirstUpdate)
			GetOriginalDistances();
	}

	/// <summary>
	/// Ghosts are tracked exactly like spawned players.
	/// </summary>
	void RegisterGhost(GameObject ghost)
	{
		PlayerController anotherPlayer = ghost.GetComponent<PlayerController>();

		m_PlayersList.Add(anotherPlayer);
		m_OriginalPlayerList.Add(new Tuple<float, PlayerController>(float.MaxValue, anotherPlayer));
		if (m_bFirstUpdate)
			GetOriginalDistances();
	}

	/// <summary>
	/// Removes only the first entry whose controller is null or whose name matches. The thumb
	/// removed is the one at the same position in the dictionary's enumeration order.
	/// </summary>
	public void UnregisterPLayer(string playerName)
	{
		if (m_PlayersList != null)
		{
			for (int i = 0; i < m_PlayersList.Count; i++)
			{
				PlayerController pController = m_PlayersList[i];
				if (pController == null || pController.m_sPlayerName == playerName)
				{
					m_PlayersList.RemoveAt(i);
					m_OriginalPlayerList.RemoveAt(i);
					// The starting distances exist only once the population delay is over.
					if (i < m_OriginalDistances.Count)
						m_OriginalDistances.RemoveAt(i);

					int count = 0;
					foreach (KeyValuePair<System.Guid, Transform> item in m_ThumbsList)
					{
						if (count == i)
						{
							Transform tThumb = null;
							m_ThumbsList.TryGetValue(item.Key, out tThumb);
							tThumb.gameObject.SetActive(false);
							m_ThumbsList.Remove(item.Key);
							break;
						}
						count++;
					}
					foreach (Tuple<float, PlayerController> player in m_PlayerPositions)
					{
						if (player.Second == null)
						{
							m_PlayerPositions.Remove(player);
							// Stops enumerating right after modifying the list.
							break;
						}
					}

					break;
				}
			}
		}
	}

	void RegisterWinningPoint(GameObject go)
	{
		m_WinningPoint = go.transform;
	}

	// Takes the starting distance of each racer that has none yet.
	private void GetOriginalDistances()
	{
		// Starts at the number already recorded, so existing distances are kept. With 3 recorded
		// and 4 racers, only index 3 is added.
		for (int i = m_OriginalDistances.Count; i < m_PlayersList.Count; ++i)
		{
			m_OriginalDistances.Add(m_WinningPoint.position.x - m_PlayersList[i].transform.position.x);
		}
	}

	/// <summary>
	/// Matches by player name and takes the first match; returns 0 when no racer matches.
	/// </summary>
	private float FloatOriginalDistance(PlayerController plController)
	{
		for (int i = 0; i < m_PlayersList.Count; ++i)
		{
			if (plController.m_sPlayerName == m_PlayersList[i].m_sPlayerName)
			{
				return m_OriginalDistances[i];
			}
		}

		return 0f;
	}
	#endregion
}

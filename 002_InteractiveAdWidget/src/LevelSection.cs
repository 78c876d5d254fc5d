/*
 * Chains level sections end to end: each section places its next one at its m_EndOfSection marker,
 * every frame in the editor while not playing and at run time through SpawnNextPrefab, taking
 * sections from ObjectPoolExtended. ScreenPointCheck destroys a section once its end marker has
 * left the camera view on the left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelSection : MonoBehaviour
{
	public SortedList<float,GameObject> m_PlatformList = new SortedList<float, GameObject>();	
	public GameObject m_EndOfSection;
	public GameObject m_CheckPoint;
	public bool m_bGetFromPool = false;
	public bool m_bIsPrefab = false;
	public GameObject m_NextSectionGameObject;
	public float m_fCheckInterval=1.0f;
	
	private float m_fMoveSpeed;
	private float m_fSavedCheckTime;
	private bool m_bSpawnNextPrefab;
	private float m_fDelayOffset;
	
	// Use this for initialization
	void Start ()
	{		
		Messenger.AddListener<float> ("GameSpeedChanged", GameSpeedChanged);
		Messenger.MarkAsPermanent ("GameSpeedChanged");
	}
	
	void OnEnable ()
	{		
		m_fSavedCheckTime = Time.time;		
	}
	
	// Update is called once per frame
	void Update ()
	{	
		// Runs only in edit mode through ExecuteInEditMode, keeping a linked next section snapped
		// to this section's end.
		if(!Application.isPlaying)
		{
			if(m_NextSectionGameObject != null)
			{
				m_NextSectionGameObject.transform.position = m_EndOfSection.transform.position;
			}
		}
	}
	
	void ScreenPointCheck()
	{
		// Viewport x below 0 means the end marker is past the left edge of the main camera's view.
		if (Camera.main.WorldToViewportPoint(m_EndOfSection.transform.position).x < 0.0f)
        {
			Destroy(gameObject);
        }
		m_fSavedCheckTime = Time.time;
	}
	
	void GameSpeedChanged(float speedChange)
	{
	}
	
	/// <summary>
	/// With no linked section, takes one from the pool by this object's name or a random one; if
	/// neither applies, nothing spawns. SendMessage Update makes the new section run Update at
	/// once.
	/// </summary>
	void SpawnNextPrefab()
	{
		if (m_NextSectionGameObject == null)
		{
            if (m_bGetFromPool)
            {
                m_NextSectionGameObject = ObjectPoolExtended.Instance.GetObjectForType(gameObject.name, false);
                m_NextSectionGameObject.transform.position = m_EndOfSection.transform.position; 
                m_NextSectionGameObject.SendMessage("Update");
            }
            else if (FindObjectOfType(typeof(ObjectPoolExtended)))
            {
                m_NextSectionGameObject = ObjectPoolExtended.Instance.GetRandomLevelSection(0.0f);
                m_NextSectionGameObject.transform.position = m_EndOfSection.transform.position;
                m_NextSectionGameObject.SendMessage("Update");
            }
		}
		else
		{
			if (!m_bIsPrefab)
			{
				m_NextSectionGameObject.SetActive (true);				
			}
			else
			{
				m_NextSectionGameObject = ObjectPoolExtended.Instance.GetObjectForType(m_NextSectionGameObject.name, false);
			}
			m_NextSectionGameObject.transform.position = m_EndOfSection.transform.position;
			m_NextSectionGameObject.SendMessage("Update");
		}
		
	}
}

/*
 * Latches m_bSpawnDone once the player announced by PlayerSpawnComplete passes this checkpoint's x
 * position; it stays true afterwards.
 */
using UnityEngine;

public class LvSectionCheckpoint : MonoBehaviour 
{
	public bool m_bSpawnDone = false;
	public Transform m_Player;
	public bool m_PlayerSpawned = false;
	
	void Awake()
	{
		Messenger.AddListener<GameObject> ("PlayerSpawnComplete", PlayerSpawnComplete);
	}
	
	void Update()
	{
		if ( m_PlayerSpawned && !m_bSpawnDone)
		{
			if ( transform.position.x < m_Player.position.x)
			{
				m_bSpawnDone = true;	
			}
		}
	}
	
    void PlayerSpawnComplete(GameObject player)
    {
		m_PlayerSpawned = true;
        m_Player = player.transform;        
    }
}

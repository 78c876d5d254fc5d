/*
 * Stores a spawn point's occupancy flag and starting position index.
 */
using UnityEngine;

public class LevelSpawnPoint : MonoBehaviour {
	
	public bool m_bIsOccupied;
	public int m_iStartingPosition;

}

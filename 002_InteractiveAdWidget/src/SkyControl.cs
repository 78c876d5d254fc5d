/*
 * Keeps the sky at its starting x distance from the player, leaving y and z unchanged.
 */
using UnityEngine;

public class SkyControl : MonoBehaviour 
{
	public Transform m_Player;
	float m_fOffset;
	
	void Start()
	{
		m_fOffset = transform.position.x - m_Player.transform.position.x;
	}
	
	void Update()
	{
		Vector3 _StorePose = transform.position;
		transform.position = new Vector3( m_Player.transform.position.x + m_fOffset, _StorePose.y, _StorePose.z);
	}
}

using UnityEngine;

/// <summary>
/// A throwing star of the ad mini game: thrown by a wall enemy, it flies across to the other wall while
/// falling at the speed it was thrown with, and is gone once past that wall.
/// </summary>
public class StarScript : MonoBehaviour
{
	public float m_fThrowSpeed = 8f;

	public bool movingRight;
	public float m_speed;
	public GameObject leftWallNinjaPlaceholder;
	public GameObject rightWallNinjaPlaceholder;

	void Update()
	{
		Vector3 pos = transform.position;
		pos.x += movingRight ? m_fThrowSpeed : -m_fThrowSpeed;
		pos.y -= m_speed;
		transform.position = pos;
		if (movingRight ? pos.x > rightWallNinjaPlaceholder.transform.position.x : pos.x < leftWallNinjaPlaceholder.transform.position.x)
			Destroy(gameObject);
	}
}

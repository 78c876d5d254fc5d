using UnityEngine;

/// <summary>
/// A bird of the ad mini game: flies across from one wall to the other while the world scrolls down,
/// and is gone once past the far wall.
/// </summary>
public class BirdFlySprite : MonoBehaviour
{
	public float m_fFlySpeed = 6f;

	public bool movingRight;
	public GameObject leftWallNinjaPlaceholder;
	public GameObject rightWallNinjaPlaceholder;

	void Update()
	{
		Vector3 pos = transform.position;
		pos.x += movingRight ? m_fFlySpeed : -m_fFlySpeed;
		pos.y -= Constants.DEFAULT_GAME_SPEED;
		transform.position = pos;
		if (movingRight ? pos.x > rightWallNinjaPlaceholder.transform.position.x : pos.x < leftWallNinjaPlaceholder.transform.position.x)
			Destroy(gameObject);
	}
}

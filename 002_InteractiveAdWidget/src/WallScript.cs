using UnityEngine;

/// <summary>
/// A wall of the ad mini game: scrolls at the game speed (per frame, as the world does) up or down and
/// wraps around after m_fLoopHeight, so it never runs out.
/// </summary>
public class WallScript : MonoBehaviour
{
	public enum Direction
	{
		UP = 1,
		DOWN = -1
	}

	public float m_fLoopHeight = 1280f;

	private float m_Speed = Constants.DEFAULT_GAME_SPEED;
	private Direction m_Direction = Direction.DOWN;
	private bool m_Scrolling = true;
	private float m_StartY;

	void Start()
	{
		m_StartY = transform.localPosition.y;
	}

	void Update()
	{
		if (!m_Scrolling)
			return;
		Vector3 pos = transform.localPosition;
		pos.y += m_Speed * (int)m_Direction;
		if (pos.y < m_StartY - m_fLoopHeight)
			pos.y += m_fLoopHeight;
		else if (pos.y > m_StartY + m_fLoopHeight)
			pos.y -= m_fLoopHeight;
		transform.localPosition = pos;
	}

	public void SetDirection(Direction direction)
	{
		m_Direction = direction;
	}

	public void SetSpeed(float speed)
	{
		m_Speed = speed;
	}

	public void StartScrolling()
	{
		m_Scrolling = true;
	}

	public void StopScrolling()
	{
		m_Scrolling = false;
	}
}

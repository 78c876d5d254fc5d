using UnityEngine;

/// <summary>
/// The ninja of the ad mini game: clings to a wall and jumps across to the other one. A jump asked for
/// while in the air is not taken. A shield gives a bonus run (counted once the run has started): for a
/// while the ninja cannot jump and an enemy it meets is destroyed. Otherwise an enemy, star or bird that
/// hits the ninja ends the run and the controller is told.
/// </summary>
public class NinjaScript : MonoBehaviour
{
	public InteractiveNinjaAdController m_Controller;
	public float m_fJumpTime = 0.2f;
	public float m_fPowerTime = 3f;

	public float distance;
	public int iCollectPowerUpCount;
	public bool isPowerActive;
	public bool isJumping;
	public bool startCountingJumps;

	private bool m_bOnLeftWall = true;
	private bool m_bJumpRequested;
	private bool m_bDead;
	private float m_fJumpTimeElapsed;
	private float m_fPowerTimeLeft;

	void Start()
	{
		PlaceOnWall();
	}

	float WallX(bool left)
	{
		return (left ? m_Controller.m_LeftWallAnchor : m_Controller.m_RightWallAnchor).transform.position.x;
	}

	void PlaceOnWall()
	{
		Vector3 pos = transform.position;
		pos.x = WallX(m_bOnLeftWall);
		transform.position = pos;
	}

	// The jump starts on the ninja's next frame.
	public void Jump()
	{
		if (!isJumping && !m_bDead)
			m_bJumpRequested = true;
	}

	void Update()
	{
		if (isPowerActive)
		{
			m_fPowerTimeLeft -= Time.deltaTime;
			isPowerActive = m_fPowerTimeLeft > 0f;
		}
		if (m_bJumpRequested && !m_bDead)
		{
			m_bJumpRequested = false;
			isJumping = true;
			m_fJumpTimeElapsed = 0f;
			m_bOnLeftWall = !m_bOnLeftWall;
		}
		if (!isJumping)
			return;
		m_fJumpTimeElapsed += Time.deltaTime;
		float t = Mathf.Clamp01(m_fJumpTimeElapsed / m_fJumpTime);
		Vector3 pos = transform.position;
		pos.x = Mathf.Lerp(WallX(!m_bOnLeftWall), WallX(m_bOnLeftWall), t);
		transform.position = pos;
		isJumping = t < 1f;
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_bDead)
			return;
		if (other.tag == "Power")
		{
			Destroy(other.gameObject);
			if (startCountingJumps)
				iCollectPowerUpCount++;
			isPowerActive = true;
			m_fPowerTimeLeft = m_fPowerTime;
		}
		else if (other.tag == "Enemy")
		{
			if (isPowerActive)
			{
				Destroy(other.gameObject);
				return;
			}
			m_bDead = true;
			isJumping = false;
			m_bJumpRequested = false;
			m_Controller.NinjaDied();
		}
	}

	// A fresh ninja on its starting wall.
	public void Reset()
	{
		m_bDead = false;
		distance = 0f;
		iCollectPowerUpCount = 0;
		isPowerActive = false;
		isJumping = false;
		m_bJumpRequested = false;
		startCountingJumps = false;
		m_bOnLeftWall = true;
		PlaceOnWall();
	}
}

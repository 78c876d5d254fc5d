using UnityEngine;

/// <summary>
/// A racer's movement on the level's platforms, with GameManager's settings: once the race starts it runs
/// forward at m_fGameMoveSpeed, falls with m_fGravity and lands on the top of a platform's collider (the
/// platforms GameManager lists for the level); a jump leaves the ground at m_fGameJumpSpeed. A speed boost
/// runs m_fSpeedRunFactor times faster, then eases back by m_fRetainSpeedFactor every
/// m_fRetainSpeedInvokeInterval seconds. The racer's position is its feet. It moves only while the game is
/// being played.
/// </summary>
public class PlatformControllerBase : MonoBehaviour
{
	protected bool m_bRunning;
	protected bool m_bGrounded;
	protected float m_fSpeed;
	protected float m_fDirection = 1f;
	protected float m_fVerticalSpeed;

	public float GetSpeed()
	{
		return m_fSpeed;
	}

	public bool IsGrounded
	{
		get { return m_bGrounded; }
	}

	public void StartRunning()
	{
		m_fSpeed = GameManager.Instance.m_fGameMoveSpeed;
		m_bRunning = true;
	}

	public void Jump()
	{
		if (m_bGrounded)
			Launch(GameManager.Instance.m_fGameJumpSpeed, m_fDirection);
	}

	// Thrown up at the given speed, running on toward the given side (1 forward, -1 back).
	public void Launch(float upSpeed, float direction)
	{
		m_fVerticalSpeed = upSpeed;
		m_fDirection = direction;
		m_bGrounded = false;
	}

	public void SpeedBoost()
	{
		m_fSpeed = GameManager.Instance.m_fGameMoveSpeed * GameManager.Instance.m_fSpeedRunFactor;
		CancelInvoke("RetainSpeed");
		InvokeRepeating("RetainSpeed", GameManager.Instance.m_fRetainSpeedInvokeInterval, GameManager.Instance.m_fRetainSpeedInvokeInterval);
	}

	void RetainSpeed()
	{
		m_fSpeed = Mathf.Max(GameManager.Instance.m_fGameMoveSpeed, m_fSpeed * GameManager.Instance.m_fRetainSpeedFactor);
		if (m_fSpeed <= GameManager.Instance.m_fGameMoveSpeed)
			CancelInvoke("RetainSpeed");
	}

	protected virtual void Update()
	{
		if (!m_bRunning || GameManager.Instance.m_GameState != GameState.GamePlay)
			return;
		Vector3 from = transform.position;
		m_fVerticalSpeed -= GameManager.Instance.m_fGravity * Time.deltaTime;
		Vector3 to = from + new Vector3(m_fSpeed * m_fDirection, m_fVerticalSpeed, 0f) * Time.deltaTime;
		m_bGrounded = false;
		if (m_fVerticalSpeed <= 0f)
		{
			foreach (Transform platform in GameManager.Instance.m_CurrentLevelPlatformList)
			{
				Collider ground = platform.collider;
				if (ground == null || !ground.enabled)
					continue;
				Bounds bounds = ground.bounds;
				if (to.x >= bounds.min.x && to.x <= bounds.max.x && from.y >= bounds.max.y && to.y <= bounds.max.y)
				{
					to.y = bounds.max.y;
					m_fVerticalSpeed = 0f;
					m_bGrounded = true;
					break;
				}
			}
		}
		transform.position = to;
	}
}

using UnityEngine;

/// <summary>
/// The player's movement controller: a touch (the HUD's jump button is one) jumps while on the ground, and
/// the jump button plays its tween. The ghost recorder switches it on for a ghost replay.
/// </summary>
public class PlatformerController : PlatformControllerBase
{
	protected override void Update()
	{
		if (m_bRunning && m_bGrounded && Input.GetMouseButtonDown(0) && GameManager.Instance.m_GameState == GameState.GamePlay)
		{
			Jump();
			HUDManager.Instance.JumpButtonClicked();
		}
		base.Update();
	}
}

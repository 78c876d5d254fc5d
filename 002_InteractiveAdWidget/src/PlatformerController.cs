using UnityEngine;

/// <summary>
/// The player's movement controller: a touch that is on no other HUD button (the HUD's jump button is one)
/// jumps while on the ground, and the jump button plays its tween. The ghost recorder switches it on for a
/// ghost replay.
/// </summary>
public class PlatformerController : PlatformControllerBase
{
	protected override void Update()
	{
		if (m_bRunning && m_bGrounded && Input.GetMouseButtonDown(0) && GameManager.Instance.m_GameState == GameState.GamePlay && !OnOtherHudButton())
		{
			Jump();
			HUDManager.Instance.JumpButtonClicked();
		}
		base.Update();
	}

	// A touch on the Pause button, say, is that button's and not a jump.
	private static bool OnOtherHudButton()
	{
		GameObject touched = UICamera.hoveredObject;
		return touched != null && touched != HUDManager.Instance.m_JumpButton.gameObject;
	}
}

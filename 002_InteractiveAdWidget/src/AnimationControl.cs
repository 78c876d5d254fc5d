using UnityEngine;

/// <summary>
/// Holds the racer's animated sprite and the atlas it was set up with.
/// </summary>
public class AnimationControl : MonoBehaviour
{
	public tk2dSpriteAnimator m_PlayerAnimatedSprite;
	public string m_sPlayerAtlas;
}

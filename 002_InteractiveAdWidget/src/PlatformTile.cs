using UnityEngine;

/// <summary>
/// Kept on a platform's block while its sprite is stripped: the tk2d sprite id to restore.
/// </summary>
public class PlatformTile : MonoBehaviour
{
	public int m_TileSprite;
}

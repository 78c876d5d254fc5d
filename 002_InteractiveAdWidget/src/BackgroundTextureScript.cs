using UnityEngine;

/// <summary>
/// The full-screen background of the splash and loading screens.
/// </summary>
public class BackgroundTextureScript : MonoBehaviour
{
	public UISprite m_Background;

	public void ShowLoading()
	{
		m_Background.spriteName = "loading";
		gameObject.SetActive(true);
	}
}

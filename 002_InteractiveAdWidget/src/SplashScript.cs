using UnityEngine;

public class SplashScript : MonoBehaviour
{
    public BackgroundTextureScript m_Background;
    
	// Use this for initialization
	void Start ()
    {
        // Shows the loading state as soon as the splash starts.
        m_Background.ShowLoading();
	}
}

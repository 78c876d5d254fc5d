/*
 * Shows a Facebook button's state through NGUI: IsLoggedIn swaps the sprite between the login and
 * logout images, IsEnabled switches taps on or off and dims the image, and ShowMessage sets the
 * label text.
 */
using UnityEngine;

public class FacebookLoginButton : MonoBehaviour
{
    public UISprite m_ButtonImage;
    public UILabel m_Message;

    bool m_bIsLoggedIn;            
    public bool IsLoggedIn
    {
        get { return m_bIsLoggedIn; }
        set
        {
            m_bIsLoggedIn = value;
            m_ButtonImage.spriteName = m_bIsLoggedIn ? "fb_logout" : "fb_login";
        }
    }

    bool m_bIsEnabled;
    public bool IsEnabled
    {
        get { return m_bIsEnabled; }
        set
        {
            m_bIsEnabled = value;
            // With the BoxCollider off the button gets no taps, and the 0.6 alpha gives it the
            // disabled look.
            GetComponent<BoxCollider>().enabled = m_bIsEnabled;
            m_ButtonImage.alpha = m_bIsEnabled ? 1f : 0.6f;
        }
    }
    
	// Use this for initialization
	void Start () {
	}
	
    public void ShowMessage(string message)
    {
        m_Message.text = message;
    }
}

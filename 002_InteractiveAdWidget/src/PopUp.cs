/*
 * A reusable popup with a message, an OK button and a cancel button, whose look depends on
 * PopUpType. Callers set m_ListenerObject and the OK and cancel method names. The buttons reach
 * those methods by SendMessage, passing the stored message as the argument. When no cancel name is
 * set, cancel just closes the popup.
 */
using UnityEngine;

public class PopUp : MonoBehaviour {
   
    public GameObject   m_OkButton;
	public GameObject	m_CancelButton;    
    
    public UILabel      m_Message;

	public UILabel		m_ButtonText;
	public UISprite     m_ButtonIcon;
	
	private	string		m_sMessage;
	
	public GameObject	m_ListenerObject;
	
	public string		m_sCancelFunctionName = null;
	public string		m_sOkFunctionName = null;

    PopUpType m_CurrentPopupType = PopUpType.StandardPopup;

    /// <summary>
    /// The setter applies the button layout at once; Show instead writes the field and calls
    /// UpdateButtons after resetting the icon.
    /// </summary>
    public PopUpType CurrentPopupType
    {
        get { return m_CurrentPopupType; }
        set
        {
            m_CurrentPopupType = value;
            UpdateButtons();
        }
    }

    public bool m_IsCharacterPurchase;

    private void Start()
    {
        UIEventListener.Get(m_CancelButton).onClick += OnCancelCliked;
        UIEventListener.Get(m_OkButton).onClick += OKClicked;
        m_IsCharacterPurchase = false;
    }

    public void Show(string message, PopUpType type, string buttonText = null)
	{
	    // The field is written directly so that UpdateButtons runs only once, after the text and
	    // icon reset below.
	    m_CurrentPopupType = type;
		m_sMessage = message; 
		m_Message.text = m_sMessage;

	    m_ButtonText.gameObject.SetActive(true);
	    // The icon is hidden here and only the purchase types turn it back on in UpdateButtons, so
	    // a standard popup shows text alone.
	    m_ButtonIcon.gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(buttonText))
		{
			m_ButtonText.text = buttonText;
		}
		else
		{
			m_ButtonText.text = "Ok";
		}
        
        UpdateButtons();
		gameObject.SetActive(true);
	}

    void UpdateButtons()
    {
        // The standard type keeps whatever icon state Show left, while the message type hides
        // cancel so that only OK remains.
        if (m_CurrentPopupType == PopUpType.StandardPopup)
        {
            m_CancelButton.SetActive(true);
            return;
        }

        if (m_CurrentPopupType == PopUpType.GemsPurchasePopup)
        {
            m_CancelButton.SetActive(true);
            m_ButtonIcon.gameObject.SetActive(true);
            m_ButtonIcon.spriteName = "hud_gem_icon";
            return;
        }

        if (m_CurrentPopupType == PopUpType.CoinsPurchasePopup)
        {
            m_CancelButton.SetActive(true);
            m_ButtonIcon.gameObject.SetActive(true);
            m_ButtonIcon.spriteName = "hud_coin";
            return;
        }

        if (m_CurrentPopupType == PopUpType.MessagePopup)
        {
            m_CancelButton.SetActive(false);
            m_ButtonIcon.gameObject.SetActive(false);
            return;
        } 
    }

    private void OnCancelCliked (GameObject go)
    {
        if (string.IsNullOrEmpty(m_sCancelFunctionName))
            Close();
        else
            m_ListenerObject.SendMessage(m_sCancelFunctionName, m_sMessage, SendMessageOptions.DontRequireReceiver);
    }
	
    private void OKClicked(GameObject go)
    {
		// Because of DontRequireReceiver, a name that no component on the listener implements is
		// ignored without an error.
		m_ListenerObject.SendMessage(m_sOkFunctionName, m_sMessage, SendMessageOptions.DontRequireReceiver);
    }

    public void Close()
    {
        // Setting the property resets the buttons to the standard layout before the popup is
        // hidden.
        CurrentPopupType = PopUpType.StandardPopup;
        gameObject.SetActive(false);
    }
}

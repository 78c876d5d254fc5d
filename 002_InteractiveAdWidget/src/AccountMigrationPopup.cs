using UnityEngine;

/// <summary>
/// Shows the local and the online progress side by side; OK and cancel are reported to the listener
/// by the method names it set.
/// </summary>
public class AccountMigrationPopup : MonoBehaviour
{
	public GameObject m_ListenerObject;
	public string m_sOkFunctionName;
	public string m_sCancelFunctionName;

	public GameObject m_OkButton;
	public GameObject m_CancelButton;

	public UILabel m_LocalZone;
	public UILabel m_LocalTrophies;
	public UILabel m_LocalCoins;
	public UILabel m_LocalGems;
	public UILabel m_OnlineZone;
	public UILabel m_OnlineTrophies;
	public UILabel m_OnlineCoins;
	public UILabel m_OnlineGems;

	void Start()
	{
		UIEventListener.Get(m_OkButton).onClick += OnOkClicked;
		UIEventListener.Get(m_CancelButton).onClick += OnCancelClicked;
	}

	void OnOkClicked(GameObject go)
	{
		m_ListenerObject.SendMessage(m_sOkFunctionName, SendMessageOptions.DontRequireReceiver);
	}

	void OnCancelClicked(GameObject go)
	{
		m_ListenerObject.SendMessage(m_sCancelFunctionName, SendMessageOptions.DontRequireReceiver);
	}
}

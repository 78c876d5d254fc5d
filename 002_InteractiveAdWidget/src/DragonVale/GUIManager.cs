using UnityEngine;

namespace DragonVale.Constants
{
	/// <summary>
	/// The dragon race's screen: the game panel with the countdown and the player's place, the tutorial
	/// board, the wizard's messages and the final panel, whose Close button ends the ad.
	/// </summary>
	public class GUIManager : MonoBehaviour
	{
		public static GUIManager instance;

		public Camera GUICamera;
		public GameObject m_GamePanel;
		public UILabel m_GameLabel;
		public UILabel m_PositionLabel;
		public GameObject m_TutorialPanel;
		public GameObject m_TutorialBoard;
		public GameObject m_WizardPanel;
		public UILabel m_WizardLabel;
		public GameObject m_FinalPanel;
		public GameObject m_CloseButton;

		void Awake()
		{
			instance = this;
		}

		void Start()
		{
			UIEventListener.Get(m_CloseButton).onClick += OnCloseSelect;
		}

		public void ShowGamePanel(bool show)
		{
			m_GamePanel.SetActive(show);
		}

		public void UpdateGameLabel(string text)
		{
			m_GameLabel.text = text;
		}

		public void ShowPositionLabel(bool show)
		{
			m_PositionLabel.enabled = show;
		}

		public void ShowTutorialPanel(bool show)
		{
			m_TutorialPanel.SetActive(show);
		}

		public void ShowTutorialBoard(bool show)
		{
			m_TutorialBoard.SetActive(show);
		}

		public void ShowWizardMsg(string msg)
		{
			m_WizardPanel.SetActive(true);
			m_WizardLabel.text = msg;
		}

		public void ShowFinalPanel()
		{
			m_FinalPanel.SetActive(true);
		}

		void OnCloseSelect(GameObject button)
		{
			AdManagerScript.CloseAd();
		}
	}
}

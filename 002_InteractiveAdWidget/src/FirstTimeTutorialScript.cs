/*
 * Runs the first-time tutorial as a sequence of screens in m_Tutorials, with one active at a time.
 * The current step is stored in LocalStorage under CURRENT_TUTORIAL_KEY, so it resumes across
 * sessions. The test race stores step 1 and starts level 12 with a four-player lobby. Afterwards,
 * ShowInitialTutorials opens the Facebook step, or jumps to name entry at step 2 when already
 * logged in or offline. Facebook login or skip leads to name entry, which saves the player name
 * and stores step 3. Steps 4 and 5 are opened directly by their public methods, which store 5, so
 * ShowInitialTutorials shows nothing afterwards.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FirstTimeTutorialScript : MonoBehaviour {
	
	public List<GameObject> m_Tutorials;
	public static string CURRENT_TUTORIAL_KEY = "current_tutorial_index";
	
	/// <summary>
	/// Index into m_Tutorials of the screen to show. EnableCurrentTutorial activates only this
	/// entry.
	/// </summary>
	private int m_CurrentTutorialIndex;
	
	public GameObject m_Target;
	public GameObject m_TestRunButton;
	
	public GameObject m_FacebookLoginButton;
	public GameObject m_SkipFacebookButton;
	public GameObject m_Tutorial0Character;
	public GameObject m_Tutorial0MessageBox;
	public UISprite m_Loader;
	
	public UIInput m_PlayerNameInput;
	public GameObject m_PlayerNameEnterButton;
	public GameObject m_Tutorial1Character;
	public GameObject m_Tutorial1MessageBox;
	
	public UILabel m_Tutorial2Message;
	public GameObject m_ThanksButton;
	public GameObject m_Tutorial2Character;
	public GameObject m_Tutorial2MessageBox;
	
	public GameObject m_GoRaceButton;
	public GameObject m_CloseButton;
	
	private void Start () {
		UIEventListener.Get(m_TestRunButton).onClick += PlayTestRace;
		
		UIEventListener.Get(m_FacebookLoginButton).onClick += OnFacebookLoginTap;
		UIEventListener.Get(m_SkipFacebookButton).onClick += OnFacebookSkipButtonTap;
		UIEventListener.Get(m_PlayerNameEnterButton).onClick += PlayerNameGoButtonTapped;
		UIEventListener.Get(m_ThanksButton).onClick += ThanksButtonTapped;
		
		UIEventListener.Get(m_GoRaceButton).onClick += OnGoRaceTapped;
		UIEventListener.Get(m_CloseButton).onClick += OnCloseButtonTapped;
		
		// The login loader stays hidden until the Facebook button is tapped.
		m_Loader.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Reopens the tutorial at the stored step. A stored value above 3 means the initial tutorials
	/// are finished, and nothing is shown.
	/// </summary>
	public void ShowInitialTutorials()
	{
		m_CurrentTutorialIndex = LocalStorage.Instance.GetInt(CURRENT_TUTORIAL_KEY);
		
		
		if(m_CurrentTutorialIndex > 3)
			return;
		
		// if player have logged in with facebook, submit first name as player name
		if(m_CurrentTutorialIndex == 1 && GameManager.Instance.Facebook.IsLoggedIn)
		{
			// Already logged in at the Facebook step: the Facebook first name prefills the field,
			// step 2 is stored and name entry opens.
			m_PlayerNameInput.text = GameManager.Instance.Facebook.FirstName;
			m_PlayerNameInput.enabled = true;
			
			m_CurrentTutorialIndex = 2;
			LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, m_CurrentTutorialIndex);
			EnableCurrentTutorial();
			
			return;
		}
		
		// no internet connection, skip facebook tutorial
		if(m_CurrentTutorialIndex == 1 && Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Offline at the Facebook step: name entry opens directly without a prefilled name.
			m_PlayerNameInput.enabled = true;
			
			m_CurrentTutorialIndex = 2;
			LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, m_CurrentTutorialIndex);
			EnableCurrentTutorial();
			
			return;
		}
		
		EnableCurrentTutorial();
	}
	
	
	/// <summary>
	/// Stores the entered name in the profile and saves the profile.
	/// </summary>
	private void OnSubmit (string playerName)
	{
		PlayerProfile.PlayerName = playerName;
		PlayerProfile.Save();
	}
	
	/// <summary>
	/// Ignores an empty name. Otherwise it saves the name, stores step 3, greets the player by
	/// name, and plays the m_Tutorial1 tweens in reverse. The message box tween then calls
	/// EnableCurrentTutorial when it finishes, which switches to screen 3.
	/// </summary>
	private void PlayerNameGoButtonTapped(GameObject go)
	{
		string playerName = m_PlayerNameInput.text;
		if(string.IsNullOrEmpty(playerName))
			return;
		
		OnSubmit (playerName);
		
		m_CurrentTutorialIndex = 3;
		LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, m_CurrentTutorialIndex);
		
		m_Tutorial2Message.text = string.Format ("Hey {0}!", playerName);
		m_Tutorial1MessageBox.GetComponent<TweenPosition>().callWhenFinished = "EnableCurrentTutorial";
		
		m_Tutorial1Character.GetComponent<TweenPosition>().Play(false);
		m_Tutorial1MessageBox.GetComponent<TweenPosition>().Play(false);
		
		// The m_Tutorial2 tweens target the positions their objects hold now. The message box's
		// finish callback is cleared so that its tween never switches screens.
		m_Tutorial2Character.GetComponent<TweenPosition>().to = new Vector3(m_Tutorial2Character.transform.localPosition.x, m_Tutorial2Character.transform.localPosition.y, m_Tutorial2Character.transform.localPosition.z);
		m_Tutorial2MessageBox.GetComponent<TweenPosition>().to = new Vector3(m_Tutorial2MessageBox.transform.localPosition.x, m_Tutorial2MessageBox.transform.localPosition.y, m_Tutorial2MessageBox.transform.localPosition.z);
		m_Tutorial2MessageBox.GetComponent<TweenPosition>().callWhenFinished = string.Empty;
	}
	
	/// <summary>
	/// Stores step 3, tags viaScene as InitialSelection, and pushes the character store scene.
	/// </summary>
	private void ThanksButtonTapped(GameObject go)
	{
		m_CurrentTutorialIndex = 3;
		LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, m_CurrentTutorialIndex);
		
		SceneManager.SceneAttributes.Remove ("viaScene");
		SceneManager.SceneAttributes.Add ("viaScene", "InitialSelection");
		SceneManager.PushScene("StoreMyCharactersScene", false);
	}
	
	/// <summary>
	/// Hides all six screens and then shows the current one. m_Tutorials needs at least six entries
	/// and the index must be 0 to 5. Reaching step 1 logs the Facebook-shown event with days since
	/// install.
	/// </summary>
	private void EnableCurrentTutorial()
	{
		m_Tutorials[0].SetActive(false);
		m_Tutorials[1].SetActive(false);
		m_Tutorials[2].SetActive(false);
		m_Tutorials[3].SetActive(false);
		m_Tutorials[4].SetActive(false);
		m_Tutorials[5].SetActive(false);
		
		m_Tutorials[m_CurrentTutorialIndex].SetActive(true);
		
		if(m_CurrentTutorialIndex == 1)
		{
			string strEvent = "Tutorial-FB-Shown";
			Dictionary<string, string> prop = new Dictionary<string, string>();
			prop.Add("DS", PlayerProfile.DaysSinceInstall.ToString());
			GameEvents.LogEvent( strEvent, prop);
		}
	}
	
	public void ShowAfterCharacterPurchaseTutorial()
	{
		// Stores 5 rather than 4, so a later ShowInitialTutorials, which stops above 3, shows
		// nothing.
		LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, 5);
		
		m_Tutorials[0].SetActive(false);
		m_Tutorials[1].SetActive(false);
		m_Tutorials[2].SetActive(false);
		m_Tutorials[3].SetActive(false);
		m_Tutorials[4].SetActive(true);
		m_Tutorials[5].SetActive(false);
	}
	
	public void ShowMultiplayerGameCreationTutorial()
	{
		LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, 5);
		m_Tutorials[0].SetActive(false);
		m_Tutorials[1].SetActive(false);
		m_Tutorials[2].SetActive(false);
		m_Tutorials[3].SetActive(false);
		m_Tutorials[4].SetActive(false);
		m_Tutorials[5].SetActive(true);
	}
	
	/********BUTTON EVENTS******/
	public void OnCloseButtonTapped(GameObject go)
	{
		Destroy(gameObject);
	}
	
	public void OnGoRaceTapped(GameObject go)
	{
		// Switches to single-player menu state, removes the top scene from the stack, then pushes
		// zone selection.
		GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
		
		GameManager.Instance.ChangeGameState(GameState.Menu);
		
		SceneManager.RemoveTopSceneFromStack();
		
		SceneManager.PushScene("ZoneSelectionScene", true);
	}
	
	/***********OTHERS*********/
	private void PlayTestRace(GameObject go)
	{
		// Step 1 is stored before the race, so the next ShowInitialTutorials resumes at the
		// Facebook step.
		LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, 1);
		
		// Fresh stats and a new session id for the test race.
		GameManager.Instance.m_GameStats = new Dictionary<string, GameStats> ();
		GameManager.Instance.m_SessionId = System.Guid.NewGuid ();
		
		// Uses fixed level 12. The profile is given a single owned character, Santa, in that
		// level's zone, and Santa is selected before the lobby is built.
		GameManager.Instance.m_CurrentGamePlayLevelNumber = 12;
		GameManager.Instance.m_CurrentLevel = ZoneManager.GetLevelInfoByLevelNumber (12);
		
		PlayerProfile.CharactersOwnedTuple = new Tuple<string, int>[]
		{
			new Tuple<string, int>("Santa", GameManager.Instance.m_CurrentLevel.Zone.Number)
		};
		
		PlayerProfile.CurrentCharacterName = "Santa";
		CreatePlayers();
		
		// The game state switches to gameplay before ChangeLevel is asked for level 12.
		GameManager.Instance.ChangeGameState(GameState.GamePlay);
		
		GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
	}
	
	/// <summary>
	/// Moves to name entry at step 2 by tweens rather than through EnableCurrentTutorial. The
	/// m_Tutorial0 character and box play forward from where they stand, the m_Tutorial1 tweens
	/// target their current positions, and the m_Tutorial1 message box callback is cleared.
	/// </summary>
	private void LoadPlayerNameEnterTutorial()
	{
		m_CurrentTutorialIndex = 2;
		LocalStorage.Instance.SetInt(CURRENT_TUTORIAL_KEY, m_CurrentTutorialIndex);
		
		m_PlayerNameInput.enabled = true;
		
		// reset character position
		m_Tutorial0Character.GetComponent<TweenPosition>().from = new Vector3(m_Tutorial0Character.transform.localPosition.x, m_Tutorial0Character.transform.localPosition.y, m_Tutorial0Character.transform.localPosition.z);
		m_Tutorial0MessageBox.GetComponent<TweenPosition>().from = new Vector3(m_Tutorial0MessageBox.transform.localPosition.x, m_Tutorial0MessageBox.transform.localPosition.y, m_Tutorial0MessageBox.transform.localPosition.z);
		
		m_Tutorial0Character.GetComponent<TweenPosition>().Play(true);
		m_Tutorial0MessageBox.GetComponent<TweenPosition>().Play(true);
		
		m_Tutorial1Character.GetComponent<TweenPosition>().to = new Vector3(m_Tutorial1Character.transform.localPosition.x, m_Tutorial1Character.transform.localPosition.y, m_Tutorial1Character.transform.localPosition.z);
		m_Tutorial1MessageBox.GetComponent<TweenPosition>().to = new Vector3(m_Tutorial1MessageBox.transform.localPosition.x, m_Tutorial1MessageBox.transform.localPosition.y, m_Tutorial1MessageBox.transform.localPosition.z);
		
		m_Tutorial1MessageBox.GetComponent<TweenPosition>().callWhenFinished = string.Empty;
	}
	#region facebook
	/// <summary>
	/// Logs the "later" tap with days since install and goes straight to name entry.
	/// </summary>
	private void OnFacebookSkipButtonTap(GameObject go)
	{
		string strEvent = "Tutorial-Later-Tap";
		Dictionary<string, string> prop = new Dictionary<string, string>();
		
		prop.Add("DS", PlayerProfile.DaysSinceInstall.ToString());
		GameEvents.LogEvent( strEvent, prop);
		
		LoadPlayerNameEnterTutorial();
	}
	
	private void OnFacebookLoginTap(GameObject go)
	{
		string strEvent = "Tutorial-FB-Tap";
		Dictionary<string, string> prop = new Dictionary<string, string>();
		
		prop.Add("DS", PlayerProfile.DaysSinceInstall.ToString());
		GameEvents.LogEvent( strEvent, prop);
		
		
		// Both buttons' colliders and the name field are disabled while login runs, so a second
		// login or a skip cannot start. FacebookOnLogin re-enables them on failure.
		m_SkipFacebookButton.GetComponent<BoxCollider>().enabled = false;
		m_FacebookLoginButton.GetComponent<BoxCollider>().enabled = false;
		m_PlayerNameInput.enabled = false;
		
		m_Loader.gameObject.SetActive(true);
		
		GameManager.Instance.Facebook.Login(FacebookOnLogin);
	}
	
	private void FacebookOnLogin(FacebookAuthStatus status, IDictionary<string, object> profile)
	{
		// The loader is hidden for every status.
		m_Loader.gameObject.SetActive(false);
		
		if ( status == FacebookAuthStatus.Success )
		{
			// On success, the Facebook first name prefills the field before name entry opens.
			m_PlayerNameInput.text = GameManager.Instance.Facebook.FirstName;
			
			LoadPlayerNameEnterTutorial ();
			
			string strEvent = "Tutorial-FB-Connected";
			Dictionary<string, string> prop = new Dictionary<string, string>();
			
			prop.Add("DS", PlayerProfile.DaysSinceInstall.ToString());
			GameEvents.LogEvent( strEvent, prop);
		}
		else if (status == FacebookAuthStatus.AlreadyExists) 
		{
			// Existing account: the returned profile is passed to the target's override popup and
			// this tutorial is destroyed. With no target, nothing happens.
			if (m_Target != null) 
			{
				m_Target.SendMessage ("ShowPlayerProfileOverridePopup", profile, SendMessageOptions.DontRequireReceiver);
				DestroyObject (gameObject);
			}
		} 
		else if ( status == FacebookAuthStatus.Failed )
		{
			// A failed login restores the buttons and the name field so the player can retry or
			// skip.
			m_SkipFacebookButton.GetComponent<BoxCollider>().enabled = true;
			m_FacebookLoginButton.GetComponent<BoxCollider>().enabled = true;
			
			m_PlayerNameInput.enabled = true;
		}
	}
	#endregion
	
	#region player creation
	/// <summary>
	/// Rebuilds the lobby by clearing it, adding the local player from the profile, then adding AI
	/// players.
	/// </summary>
	private void CreatePlayers()
	{
		GameManager.Instance.m_LobbyPlayers.Clear();
		
		PlayerInfo player = new PlayerInfo();
		player.m_sCharacterName = PlayerProfile.CurrentCharacterName;
		player.m_sPlayerName = PlayerProfile.PlayerName;
		
		GameManager.Instance.m_LobbyPlayers.Add(player);
		CreateAiPlayers();
	}
	
	private void CreateAiPlayers()
	{
		CancelInvoke("CreateAiPlayer");
		
		// Adds AI players picked for the current map until the lobby holds four. With the local
		// player first, that makes three AI players.
		while( GameManager.Instance.m_LobbyPlayers.Count < 4)
		{
			PlayerInfo info = AILevelManager.GetAIForMap(GameManager.Instance.m_CurrentLevel.MapName, GameManager.Instance.m_LobbyPlayers);
			GameManager.Instance.m_LobbyPlayers.Add(info);
		}
	}
	#endregion
}

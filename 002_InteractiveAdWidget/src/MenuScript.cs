/*
 * Shows the post-race results screen and handles its buttons. Start wires the buttons, picks the
 * single-player or multiplayer layout, and fills the podium from GameManager's time chart:
 * character sprites, names, place labels, win or loss margin and result sound. In single player it
 * also fills the challenge and coin labels and asks for Facebook friends' scores. Afterwards it
 * clears the race's stats and session id and may show an ad. Replay and Next first send a new
 * player to the main menu once, then either restart the level for one energy point, go back to
 * zone selection, or show a full-screen ad when either install check fails. MessageDisplay cycles
 * a label through random strings.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;


/// <summary>
/// Start reads the finished race from GameManager.Instance (level, time chart, human stats), so
/// that data must be in place when this scene starts.
/// </summary>
public class MenuScript : MonoBehaviour {
	
	/// <summary>
	/// Set only in the single-player branch of Start; the friends query in Start passes it on.
	/// </summary>
	private LevelInfo	m_LevelInfo;
	/// <summary>
	/// Set in Awake, so it points at the last MenuScript to wake and is never cleared here.
	/// </summary>
	public static MenuScript instance;
	public GameObject m_PlayAgainButton;
    public GameObject m_PlayNextButton;
    public GameObject m_RateUsButton;
    public GameObject m_EveryplaysButton;
    public GameObject m_MultiplayerReplayButton;
    private float m_fSliderValue;
	private LevelStats m_FinishedLevelStats;
	private bool m_bRatingFinished;
	/// <summary>
	/// Indexed by time chart slot, not by finish place. Start checks the index only against this
	/// array, so m_PlayerNames needs at least as many entries.
	/// </summary>
	public tk2dSpriteAnimator[] m_PlayersAnimatedSprite;
	public UILabel[] m_PlayerNames;
	private PodiumData m_PlayerData;
	private int m_LevelNumber;
	
	// Sounds
	public AudioClip m_WinSound;
	public AudioClip m_RunnerUp;
	public AudioClip m_LoseSound;		
	public AudioClip m_CoinCounting;
	/// <summary>
	/// Start calls its OnEnable directly, after the podium sprites have been activated and moved.
	/// </summary>
	public Podium m_PodiumAdjust;
	
	// Podium Data
	private List<LevelStats> m_LocalStatsList;	
	
	// GUI visible elements
	// Current user possition
	private int iCurrentUserPossition;
	
	// Win or lose popup
	public PopUp m_PopUpWindow;
	
	/// <summary>
	/// Opened by OnPlayAgainClick in single player when energy is zero or below; its OK button goes
	/// to LowEnergyOkTap.
	/// </summary>
	public GameObject m_LowEnergyPopup;
	public GameObject m_LowEnergyOkButton;
	
	// First, second third place    
	public UILabel m_FirstPlaceTrophy;
	public UILabel m_SecondPlaceTrophy;
	public UILabel m_ThirdPlaceTrophy;
	
	/// <summary>
	/// Start sets these to "trophy" in single player and "timer" otherwise, and disables any whose
	/// podium place has no racer.
	/// </summary>
	public UISprite m_FirstPlaceIcon;
	public UISprite m_SecondPlaceIcon;
	public UISprite m_ThirdPlaceIcon;
	
	//Challenges
	public List<UIChallengeItem> m_ChallengesList;
	/// <summary>
	/// Filled by PopulateChallenges. Their scale tweens play forward, and the coin tween's finish
	/// calls AnimationFinished.
	/// </summary>
	public UILabel m_TotalTrophiesLabel;
	public UILabel m_TotalCoinsLabel;	
	string m_TimeChartString = string.Empty;
	public UILabel m_TimeTaken;
	
	// For friend list
	public GameObject m_FriendsGrid;
	public List<FriendListItem> m_FriendsList;
	public UILabel m_NoFriendsLabel;
	public UISprite m_Loader;
	
	// For coins popup
    public GameObject m_CoinsDetailsButton;
	/// <summary>
	/// While this popup is open, m_BottomCenter is hidden; HideCoinsdeatilsPopup restores both.
	/// </summary>
	public GameObject m_CoinsPopup;	
	public GameObject m_CoinsPopupOkButton;
	public UILabel m_CoinsPowerCollected;
	public UILabel m_CoinsEarlyCompletion;
	public UILabel m_CoinsOpponentHit;
	public UILabel m_CoinsHitsByOpponent;
	public UILabel m_CoinsDeaths;
	
	
	// For Singleplayer, Multiplayer selection
	public GameObject m_SinglePlayerResults;
	public GameObject m_MultiplayerResults;
    public GameObject m_EmailShareButton;
    public GameObject m_FacebookShareButton;
	
    /// <summary>
    /// Written only outside single player, from the time chart row tagged "Player".
    /// </summary>
    public UILabel m_Message1;
    public UILabel m_Message2;
    public UILabel m_Message3;
    public UISprite m_WinLose;
	public UILabel m_Score;
    //bottom last centered
    [SerializeField]
    public GameObject m_BottomCenter;

	/// <summary>
	/// Setting instance in Awake makes it available before any Start in the scene runs.
	/// </summary>
	void Awake()
	{   
		instance = this;		
	}
	
	void Start () 
	{
       
        // Frees assets the race scene no longer references before the results UI loads.
        Resources.UnloadUnusedAssets();
        UIEventListener.Get(m_PlayAgainButton).onClick += OnPlayAgainClick;
        UIEventListener.Get(m_EveryplaysButton).onClick += OnEveryplayButtonClick;
        
        UIEventListener.Get(m_PlayNextButton).onClick += OnNextClick;
        // The multiplayer replay button shares the single-player replay handler.
        UIEventListener.Get(m_MultiplayerReplayButton).onClick += OnPlayAgainClick;
        UIEventListener.Get(m_LowEnergyOkButton).onClick += LowEnergyOkTap;
        // For Coins details popup
        UIEventListener.Get(m_CoinsDetailsButton).onClick += ShowCoinsDetailsPopup;
        UIEventListener.Get(m_CoinsPopupOkButton).onClick += HideCoinsdeatilsPopup;
        
        UIEventListener.Get(m_RateUsButton).onClick += OnRateUsClick;
        UIEventListener.Get(m_EmailShareButton).onClick += OnEmailShareButtonClicked;
        UIEventListener.Get(m_FacebookShareButton).onClick += OnFacebookShareButtonClicked;
        
        m_BottomCenter.SetActive (true);
		
		m_Loader.gameObject.SetActive(false);
		// Single player shows each place's trophy award, so TrophiesAwarded needs at least three
		// entries. Other modes later overwrite these labels with finish times.
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{		            				
			m_LevelInfo			= GameManager.Instance.m_CurrentLevel;
            
            m_FirstPlaceTrophy.text = m_LevelInfo.TrophiesAwarded[0].ToString();
            m_SecondPlaceTrophy.text = m_LevelInfo.TrophiesAwarded[1].ToString();
            m_ThirdPlaceTrophy.text = m_LevelInfo.TrophiesAwarded[2].ToString();
            
            m_FirstPlaceIcon.spriteName = "trophy";
            m_SecondPlaceIcon.spriteName  = "trophy";
            m_ThirdPlaceIcon.spriteName  = "trophy";
            
            m_SinglePlayerResults.SetActive(true);
        	m_MultiplayerResults.SetActive(false);
			m_PlayNextButton.SetActive(true);
            m_MultiplayerReplayButton.SetActive(false);
		}
		else
		{
            m_SinglePlayerResults.SetActive(false);
        	m_MultiplayerResults.SetActive(true);
			m_PlayNextButton.SetActive(false);
            m_MultiplayerReplayButton.SetActive(true);
            
            m_FirstPlaceIcon.spriteName = "timer";
            m_SecondPlaceIcon.spriteName  = "timer";
            m_ThirdPlaceIcon.spriteName  = "timer";
		}	
	
		m_bRatingFinished = false;						
        
		// The podium, sound and message block runs only when a GameManager object exists in the
		// scene.
		if(FindObjectOfType(typeof(GameManager)) != null)
		{	
			GameManager.Instance.StartMenuMusic();
			
			m_LocalStatsList = GameManager.Instance.m_LevelStatsList;						
			m_LevelNumber = GameManager.Instance.m_CurrentGamePlayLevelNumber;			
			m_FinishedLevelStats = GameManager.Instance.GetLevelStats (m_LevelNumber);			
			List<PodiumData> m_TimeChart = GameManager.Instance.m_TimeChart;
			// Both stay 0 when no chart entry has place 1 or 2, so the margin below is then
			// measured against zero.
			float fFirstPlayerFinishedTime = 0.0f;
			float fSecondPlayerFinishedTime = 0.0f;
		
			// The first and second finish times are the reference points for the win and loss
			// margin.
			for(int i = 0; i < m_TimeChart.Count; i ++)
			{
				PodiumData playerData = m_TimeChart[i];
				if(playerData.m_iFinishedPosition == 1)
				{
					fFirstPlayerFinishedTime = playerData.m_fFinishedTimeFloat;
				}
				
				if(playerData.m_iFinishedPosition == 2)
				{
					fSecondPlayerFinishedTime = playerData.m_fFinishedTimeFloat;
				}
			}
			
			// Loops and sets the player list data
			for(int i = 0; i < 4; i ++)
			{
				if(i < m_TimeChart.Count)
				{
					if(i >= m_PlayersAnimatedSprite.Length)
						continue;
					
					PodiumData playerData = m_TimeChart[i];
					string sCharacterName = playerData.m_sCharacterName;
					string sPlayerName = playerData.m_sPlayerName;
                    SetAnimationPrefix(m_PlayersAnimatedSprite[i], playerData.m_iFinishedPosition, sCharacterName, sPlayerName);
                    // Breaks multi-word names onto separate lines, e.g. "Big Red" becomes "Big"
                    // and "Red" on two lines.
                    m_PlayerNames[i].text = sPlayerName.Replace(" ", Environment.NewLine);
					
					// Case-insensitive match against the profile name. The stored value is the
					// 1-based slot, later sent as the "rank" metadata when sharing video.
					if(PlayerProfile.PlayerName.ToLower().Equals(sPlayerName.ToLower()))
		        	{
		                iCurrentUserPossition = i + 1;
		            }					
					
					// Only the entry tagged "Player" drives the margin text, score lines and
					// result sound.
					if(playerData.m_sPlayerTag == "Player")
					{
						int total_points_scored = GameManager.m_PlayerStats.m_iTotalPointsScored;
						if(GameManager.Instance.m_GameMode != GameMode.SinglePlayer)
						{
							string sMessageToDisplay = "Lost by {0} seconds";
							// A loser's margin is own time minus the winner's time, e.g. 53.25 -
							// 50.00 gives "Lost by 3.25 seconds". A winner's margin is second time
							// minus own time, e.g. 51.5 - 50.0 gives "Won by 1.5 seconds". "##.##"
							// drops the leading zero, so 0.5 shows as ".5".
							float fDifference = playerData.m_fFinishedTimeFloat - fFirstPlayerFinishedTime;														
                            m_WinLose.spriteName = "loss";
							
						    if(playerData.m_iFinishedPosition == 1)
							{
								fDifference = fSecondPlayerFinishedTime - playerData.m_fFinishedTimeFloat;
								sMessageToDisplay = "Won by {0} seconds";
                                m_WinLose.spriteName = "win";
							}
                           
							m_Message1.text = string.Format(sMessageToDisplay, fDifference.ToString("##.##"));
                            // Opponents hit is the sum of egg, portal and punch-box hits.
                            int opponentsHit = GameManager.Instance.m_HumanStats.egg_hit + GameManager.Instance.m_HumanStats.portal_hit + GameManager.Instance.m_HumanStats.punchbox_hits;
                            m_Score.text = "Your Score: " + total_points_scored;
                            m_Message2.text = string.Format("Opponents Hit: {0}", opponentsHit);
                            m_Message3.text = string.Format("Deaths: {0}", GameManager.Instance.m_HumanStats.num_of_deaths);
						}
						
						// Win achievements are set inside this music check, so with music off they
						// are not set here.
						if(GameManager.Instance.m_bMusicOn)
						{
							switch(playerData.m_iFinishedPosition)
							{
							case 1:
								GetComponent<AudioSource>().PlayOneShot(m_WinSound);
								
								// Check for achievements on win
								AchievementManager.SetWinAchievements();
								
								break;
							case 2:
							case 3:
								GetComponent<AudioSource>().PlayOneShot(m_RunnerUp);
								break;
							case 4:
								GetComponent<AudioSource>().PlayOneShot(m_LoseSound);
								break;
							}
						}
					}
					
					
					// In multiplayer the place labels show each racer's finish time, picked by
					// finish place rather than slot.
					if(GameManager.Instance.m_GameMode == GameMode.Multiplayer)
					{
						switch(playerData.m_iFinishedPosition)
						{
						case 1:
							m_FirstPlaceTrophy.text = playerData.m_fFinishedTimeFloat.ToString("##.##");
							break;
                            
                            
						case 2:
							m_SecondPlaceTrophy.text = playerData.m_fFinishedTimeFloat.ToString("##.##");
							break;
						case 3:
							m_ThirdPlaceTrophy.text = playerData.m_fFinishedTimeFloat.ToString("##.##");
							break;
						}
					}
				}
				else
				{
					// Slots beyond the chart are hidden. For slots 0 to 2 the same-numbered place
					// label and icon are also cleared. With two racers, slots 2 and 3 are hidden
					// and the third-place label is emptied; slot 3 has no place label.
					m_PlayersAnimatedSprite[i].gameObject.active = false;
					m_PlayerNames[i].gameObject.active = false;
					
					switch(i)
					{
						case 0: 
							m_FirstPlaceTrophy.text = string.Empty;
							m_FirstPlaceIcon.enabled = false;
							break;
						
						case 1:
							m_SecondPlaceTrophy.text = string.Empty;
							m_SecondPlaceIcon.enabled = false;
							break;
						
						case 2:
							m_ThirdPlaceTrophy.text = string.Empty;
							m_ThirdPlaceIcon.enabled = false;
							break;
					}
				}
			}
		}		
		
		m_PodiumAdjust.OnEnable();		
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{     
			//check container to load or show challenges   
			PopulateChallenges();
			
			// Friend UI starts hidden; PopulateFriendsList or the login hint below decides what
			// shows.
			m_FriendsGrid.SetActive(false); // Do not show friends grid first
			m_NoFriendsLabel.gameObject.SetActive(false); // Do not show no friends label
			
			// call face book api to get friend list
			if(GameManager.Instance.Facebook.IsLoggedIn)
			{				
				m_Loader.gameObject.SetActive(true); // For the first, show loader icon
				// The loader stays visible until the PopulateFriendsList callback hides it.
				SocialManager.GetFriendsInLevel(m_LevelInfo,PopulateFriendsList);
			}
			else
			{   
				m_NoFriendsLabel.gameObject.SetActive(true);//If not logged in, show a login hint
				m_NoFriendsLabel.text = "Login into facebook to see your friends score";
			}
		}

		// Only the multiplayer host logs completion. PL is the number of human seats, 4 minus the
		// AI count, e.g. one AI gives "3".
		if(GameManager.Instance.m_GameMode == GameMode.Multiplayer && Network.isServer)
		{
			string eventId = "Z0-L{0}-GameCompleted";string eventName = GameManager.Instance.m_CurrentGamePlayLevelNumber.ToString();
			Dictionary<string,string> parameters = new Dictionary<string, string>();
			parameters.Add("PD",GameManager.Instance.m_HumanStats.num_of_deaths.ToString());
			parameters.Add("CP",GameManager.Instance.m_HumanStats.ending_pos.ToString());
			parameters.Add("PL",(4-NetManager.instance.m_iAIPlayersCount).ToString());
			
			GameEvents.LogEvent(eventId, eventName, parameters);
		}

		// Clears the finished race's stats and session id; a single-player replay creates fresh
		// ones in OnPlayAgainClick.
		GameManager.Instance.m_GameStats = null;
		GameManager.Instance.m_SessionId = System.Guid.Empty;
        ShowDFPadOREveryPlayVideo();
	}
	
	
	/// <summary>
	/// Shows the DFP ad only when AdToShow returns one of the five DFP codes. The callback only
	/// writes a log line.
	/// </summary>
	void ShowDFPadOREveryPlayVideo()
    {
        int adToShow = AdManagerScript.AdToShow();
        if (adToShow == AdManagerScript.AD_DFP_1 || adToShow == AdManagerScript.AD_DFP_2 || adToShow == AdManagerScript.AD_DFP_3 || adToShow == AdManagerScript.AD_DFP_4 || adToShow == AdManagerScript.AD_DFP_5)
        {
            System.Action callback = delegate() { Util.Log("callback about to be called"); };
            AdHandler.ShowDFPAd(callback);
        }
    }
    private void OnEveryplayButtonClick(GameObject go)
    {
        ShowVideoShareModal();
    }
    
    public void ShowVideoShareModal()
    {
        // The rank is the slot number as a string, or "0" when no slot matched the profile name.
        Everyplay.SharedInstance.SetMetadata("rank", (string.Empty + iCurrentUserPossition));
        Everyplay.ShowSharingModal();
    }
    
    private void OnRateUsClick(GameObject go)
    {
        RateMeManager.ShowRateUs();
    }
	
	/// <summary>
	/// Order matters: the tutorial redirect wins over everything, then the energy check, then the
	/// install checks. In multiplayer with both install checks true, this method does nothing
	/// further.
	/// </summary>
	private void OnPlayAgainClick(GameObject go)
	{
		if(CheckIfTutorialRace())
		{
			return;
		}

		if(GameManager.Instance.m_GameMode == GameMode.SinglePlayer &&
		   PlayerProfile.CurrentEnergyPoints <= 0)
		{
			m_LowEnergyPopup.SetActive(true);
			 m_BottomCenter.SetActive(false);
			return;
		}
        if(GameManager.Instance.IsDragonValeInstalled && GameManager.Instance.IsNinJumpDashInstalled)
		{
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
            {
                // Initialize the game stats dictionary for this race
                GameManager.Instance.m_GameStats = new Dictionary<string, GameStats>();
                GameManager.Instance.m_SessionId = System.Guid.NewGuid();

                // The refill time is stamped only when spending from a full bar. With a max of 5,
                // playing at 5 stamps the time and leaves 4; playing at 4 stamps nothing.
                if (PlayerProfile.CurrentEnergyPoints == PlayerProfile.MaxEnergyPoints)
                {
                    // If its the first record, then save the timestamp
                    PlayerProfile.LastEnergyRefillTime = System.DateTime.Now;

                }

                // Reduce the energy by 1
                PlayerProfile.CurrentEnergyPoints --;
                PlayerProfile.LastPlayedTime = System.DateTime.Now;
                string eventId = "Energy-Lost";
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("VIA", "Replay");
                parameters.Add("LS", GameManager.Instance.m_CurrentGamePlayLevelNumber.ToString());

                GameEvents.LogEvent(eventId, parameters);

                // The state changes to GamePlay before the same level number is loaded again.
                GameManager.Instance.ChangeGameState(GameState.GamePlay);
                GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
            }
		}
        else
        {
            //Show full screen ad
            GameManager.Instance.didStartAdAfterRace = true; 
            // These flags record that the ad was opened from the replay path, not from Next.
            GameManager.Instance.didTapNextAfterRace = false;
            AdManagerScript.ShowAd();
        }        
	}

	private void ShowCoinsDetailsPopup(GameObject go)
	{
        m_BottomCenter.SetActive(false);
		m_CoinsPopup.SetActive(true);
        GameEvents.LogEvent("MagnifyBtnTap");
	}
	
	private void HideCoinsdeatilsPopup(GameObject go)
	{
		m_CoinsPopup.SetActive(false);
		m_BottomCenter.SetActive(true);
	}

	/// <summary>
	/// Records the low-energy flag for the next scene, then takes the Next path. Removing the key
	/// before adding replaces any value left from an earlier tap.
	/// </summary>
	private void LowEnergyOkTap(GameObject go)
	{
 		SceneManager.SceneAttributes.Remove( "lowEnergy");
		SceneManager.SceneAttributes.Add( "lowEnergy", true );

		// The handler ignores its sender, so null is passed. The tutorial redirect inside it can
		// still take priority.
		OnNextClick(null);
		
			 m_BottomCenter.SetActive	(true);
	}

	/// <summary>
	/// When both install checks pass, lobby players are cleared and the scene stack pops back to
	/// zone selection. Otherwise the flag marks the ad as opened from Next.
	/// </summary>
	private void OnNextClick(GameObject go)
    {
		if(CheckIfTutorialRace())
		{
			return;
		}

		if(GameManager.Instance.IsDragonValeInstalled && GameManager.Instance.IsNinJumpDashInstalled)
		{
           GameManager.Instance.didTapNextAfterRace = false; 
            if(FindObjectOfType(typeof(GameManager)) != null)
			{
				GameManager.Instance.m_LobbyPlayers.Clear ();
				GameManager.Instance.ChangeGameState(GameState.Menu);
				SceneManager.PopSceneTo("ZoneSelectionScene",true);
			}
		}
        else
        {
            //Show full screen ad with extra parameter to go Home
            GameManager.Instance.didTapNextAfterRace = true;
            GameManager.Instance.didTapNextAfterRace = true;
            AdManagerScript.ShowAd();
        }
        
	}
	
	/// <summary>
	/// Single player returns to zone selection after clearing lobby players; other modes pop back
	/// to game mode selection.
	/// </summary>
	private void OnHomeClick(GameObject go)
	{	
		if(CheckIfTutorialRace())
		{
			return;
		}

		if(GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			if(FindObjectOfType(typeof(GameManager)) != null)
			{
				GameManager.Instance.m_LobbyPlayers.Clear ();
				GameManager.Instance.ChangeGameState(GameState.Menu);
				SceneManager.PopSceneTo("ZoneSelectionScene",true);
			}
		}
		else
		{
			GameManager.Instance.ChangeGameState(GameState.Menu);
			SceneManager.PopSceneTo("GameModeSelection",true);
		}
	}
	
	// Check if we need to run the tutotial race or not
	private bool CheckIfTutorialRace()
	{
		// The flag is saved before navigating, so this returns true only once per stored value.
		// Callers must stop when it returns true.
		bool bTutorialRacePlayed = LocalStorage.Instance.GetBool("is_tutorial_race_played");
		
		if(!bTutorialRacePlayed)
		{			
			LocalStorage.Instance.SetBool("is_tutorial_race_played", true);
			
			GameManager.Instance.m_LobbyPlayers.Clear ();
			GameManager.Instance.ChangeGameState(GameState.Menu);
			SceneManager.PopSceneTo("MainMenu",true);
			
			return true;
		}
		
		return false;
	}
    /// <summary>
    /// Loads the animation library from a Resources path built from the character's family name.
    /// Places 1 to 3 play "&lt;name&gt;Win"; any other value, including 0 and 4, plays
    /// "&lt;name&gt;Lose". The Santa offset of -20, +24 is added to the current position, so
    /// calling this twice on one sprite moves it twice.
    /// </summary>
    public void SetAnimationPrefix(tk2dSpriteAnimator sprite, int pos, string characterName, string playerName)
    {
        sprite.gameObject.SetActive(true);
        if (characterName == "Santa")
        {
            Vector3 localPosition = sprite.gameObject.transform.localPosition;
            sprite.gameObject.transform.localPosition = new Vector3(localPosition.x - 20, localPosition.y + 24, localPosition.z);
        }
        GameObject spriteAnimGO = (GameObject)Resources.Load("CharacterAnimations/"+ GameManager.Instance.GetFamilyNameForCharacter(characterName) +"SpriteAnimation");
        sprite.Library = spriteAnimGO.GetComponent<tk2dSpriteAnimation>();
        if (pos > 0 && pos < 4)
        {
            sprite.Play(characterName + "Win");
        }
        else
        {
            sprite.Play(characterName + "Lose");
        }
    }
	private void OnOkClicked (string message)
	{
		// Restores time only if it was fully paused. Any message not listed below does nothing
		// more than that.
		if(Time.timeScale == 0.0f)
		{
			Time.timeScale = 1.0f;
		}
		
		switch(message)
		{
			case "Disconnected from Server!":
		    	GameManager.Instance.ChangeGameState(GameState.Menu);
		    	SceneManager.PopSceneTo("MultiplayerGameCreation",true);
				break; 
				
			case "Are you sure you want to exit the game?": // If in resume dialog
		    	GameManager.Instance.ChangeGameState(GameState.Menu);
		    	SceneManager.PopSceneTo("MultiplayerGameCreation",true);
				break;
		}		
	}

	private void OnCancelClicked ()
	{	
		m_PopUpWindow.Close();
	}
	
	/// <summary>
	/// Pushes the store scene on top instead of popping, then closes the popup.
	/// </summary>
	private void OnGemsPurchaseConfirm()
	{
		GameManager.Instance.ChangeGameState(GameState.Menu);
		SceneManager.PushScene("StoreInAppItemsScene",true);		
		OnCancelClicked();
	}
	
    
    /// <summary>
    /// Stats are uploaded only when the network is reachable and detailed stats are on. All
    /// challenge rows are reset first and then filled in order. Challenges beyond the row count are
    /// not shown, and rows beyond the challenge count stay hidden.
    /// </summary>
    public void PopulateChallenges()
    {
		if (Application.internetReachability != NetworkReachability.NotReachable && Settings.IsDetailedStatsEnabled)
        {
        	// Upload the detailed stats if internet is available			
			string sDataToUpload = GameStats.GetDataToSync();
			if (!string.IsNullOrEmpty (sDataToUpload)) {
				Coroutiner.StartCoroutine (AmazonS3.PostGameStats (sDataToUpload));
			}
         }
        
        LevelInfo levelInfo = ZoneManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);
		GameStats stat = GameManager.Instance.m_HumanStats;
		
        int i = 0;
       
        foreach(UIChallengeItem item in m_ChallengesList)
		{
			item.m_ChallengeText.text = string.Empty;
            item.m_AwardCount.text = string.Empty;
			item.gameObject.active = false;
		}
		
		bool anyRecentlyCompleted = false;
		
		foreach(ChallengeInfo challenge in stat.Challenges)
		{			
			if(i < m_ChallengesList.Count)
            {
				UIChallengeItem item = m_ChallengesList[i];
				
				item.m_ChallengeText.text = challenge.Description;
				item.m_AwardCount.text = challenge.AwardValue.ToString();
                item.m_TickMark.spriteName = challenge.IsCompleted ? "popup_correct" : "popup_quest";
                // A "GEM" award shows the diamond sprite; any other award type shows the trophy
                // sprite.
                item.m_AwardIcon.spriteName = challenge.AwardType == "GEM" ? "diamond" : "popup_trophy_price"; 
                    
				item.gameObject.active = true;
				
                // The response message is shown only for challenges still open.
                if(!challenge.IsCompleted){
                    item.m_ChallengeResponse.text = challenge.Message;
                    item.m_ChallengeResponse.gameObject.SetActive(true);
                }
                
				// If challenge is not recently completed then make it look faded
                if(!challenge.IsRecentlyCompleted)
				{
					// Alpha is set to an absolute 0.5 rather than halved, so it does not keep
					// fading if rows are refilled.
					item.m_TickMark.color = new Color(item.m_TickMark.color.r, item.m_TickMark.color.g, item.m_TickMark.color.b, 0.5f);
					item.m_ChallengeText.color = new Color(item.m_ChallengeText.color.r, item.m_ChallengeText.color.g, item.m_ChallengeText.color.b, 0.5f);
                    item.m_ChallengeResponse.color = new Color(item.m_ChallengeText.color.r, item.m_ChallengeText.color.g, item.m_ChallengeText.color.b, 0.5f);
					item.m_AwardCount.color = new Color(item.m_AwardCount.color.r, item.m_AwardCount.color.g, item.m_AwardCount.color.b, 0.5f);
                    item.m_AwardIcon.color = new Color(item.m_AwardIcon.color.r, item.m_AwardIcon.color.g, item.m_AwardIcon.color.b, 0.5f);
				}
				else
				{
					anyRecentlyCompleted = true;
				}
				                
                i++;
			}
        }
        
        m_TotalTrophiesLabel.text = string.Format("{0}", GameManager.Instance.m_HumanStats.TotalTrophiesEarned.ToString());
        m_TotalCoinsLabel.text = string.Format("{0}", GameManager.Instance.m_HumanStats.coins_earned_in_race.ToString());
        // Race time is rounded to two places, e.g. 53.257 shows as 53.26.
        m_TimeTaken.text = string.Format("{0}", Math.Round(GameManager.Instance.m_HumanStats.player_time, 2));

        // callWhenFinished takes a method name, so renaming AnimationFinished breaks this link
        // silently.
        m_TotalCoinsLabel.GetComponent<TweenScale>().callWhenFinished = "AnimationFinished";
        m_TotalTrophiesLabel.GetComponent<TweenScale>().Play(true);
        m_TotalCoinsLabel.GetComponent<TweenScale>().Play(true);
        
        // Labels to display the coins details 
        m_CoinsPowerCollected.text = string.Format("{0}", GameManager.Instance.m_HumanStats.coins_earned_powers_collected.ToString());
        m_CoinsEarlyCompletion.text = string.Format("{0}", GameManager.Instance.m_HumanStats.coins_earned_early_completion.ToString());
        m_CoinsOpponentHit.text = string.Format("{0}", GameManager.Instance.m_HumanStats.coins_earned_opponents_hit.ToString());
        m_CoinsHitsByOpponent.text = string.Format("{0}", GameManager.Instance.m_HumanStats.coins_earned_hit_by_opponents.ToString());
        m_CoinsDeaths.text = string.Format("{0}", GameManager.Instance.m_HumanStats.coins_earned_deaths.ToString());
        
        // Check for achievements on number of coins collected		
		AchievementManager.SetCoinEarnAchievements(GameManager.Instance.m_HumanStats.coins_earned_in_race);
    }
    
    /// <summary>
    /// Clears the delays and finish callbacks first so the reverse plays start at once and do not
    /// call this again. It then plays all three label tweens in reverse, making them grow and
    /// settle back.
    /// </summary>
    void AnimationFinished()
    {	
        m_TimeTaken.GetComponent<TweenScale>().delay = 0.0f;
        m_TotalTrophiesLabel.GetComponent<TweenScale>().delay = 0.0f;
        m_TotalCoinsLabel.GetComponent<TweenScale>().delay = 0.0f;   
        m_TimeTaken.GetComponent<TweenScale>().callWhenFinished = string.Empty;
        m_TotalTrophiesLabel.GetComponent<TweenScale>().callWhenFinished = string.Empty;
        m_TotalCoinsLabel.GetComponent<TweenScale>().callWhenFinished = string.Empty;
        m_TimeTaken.GetComponent<TweenScale>().Play(false);
        m_TotalTrophiesLabel.GetComponent<TweenScale>().Play(false);
        m_TotalCoinsLabel.GetComponent<TweenScale>().Play(false);
    }
	
	/// <summary>
	/// Runs when the friends query returns. A null or empty list shows the no-friends label. Each
	/// row takes the next friend in order; extra rows are hidden and friends beyond the row count
	/// are not shown.
	/// </summary>
	void PopulateFriendsList(List<FacebookFriend> facebookFriends)
	{   		
		m_Loader.gameObject.SetActive(false);  
		
		if(facebookFriends == null || facebookFriends.Count < 1)
		{
			m_FriendsGrid.SetActive(false); // Do not show friends grid
			m_NoFriendsLabel.gameObject.SetActive(true); // Show no friends label
			return;
		}
		
		m_NoFriendsLabel.gameObject.SetActive(false); // Do not show no friends label
		m_FriendsGrid.SetActive(true); // Show friends grid
		
		int iCount = 0;
		foreach(FriendListItem item in m_FriendsList)
		{   
			if(iCount < facebookFriends.Count)
			{                				
				FacebookFriend facebookFriend = facebookFriends[iCount];
				item.gameObject.SetActive(true);			        				        
                
				// Best time is rounded to two places, e.g. 42.418 shows as 42.42.
				item.m_Time.GetComponent<UILabel>().text = string.Format("{0}", Math.Round(facebookFriend.BestTime, 2));
                item.ShowStars(facebookFriend.ChallengesCompleted);
				
				item.m_ProfilePic.GetComponent<ImageDownloader>().ShowImageFromURL(facebookFriend.ImageURL);
				
				iCount ++;
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
	}
	
	private void OnFacebookShareButtonClicked(GameObject go)
	{
		if(GameManager.Instance.Facebook.IsLoggedIn)
		{
			GameManager.Instance.Facebook.ShowShareDialog();
		}
		else
		{
			// After a login attempt, FacebookOnLogin opens the share dialog on success.
			GameManager.Instance.Facebook.Login(FacebookOnLogin);
		}
        // The tap is logged at once, whether or not a login follows or succeeds.
        string eventId = "Fb-Share-Tap";
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("VIA", "GameOver");
        GameEvents.LogEvent(eventId, parameters);
	}

	private void OnEmailShareButtonClicked(GameObject go)
	{   
        Util.Log("NOTE: Email only works on device");
		Etcetera.SendShareRequest(false);
        string eventId = "Email-Share-Tap";
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("VIA", "GameOver");
        GameEvents.LogEvent(eventId, parameters);
	}
	
	private void FacebookOnLogin(FacebookAuthStatus status, IDictionary<string,object> profile)
	{
        // AlreadyExists is treated like Success. Any status other than these and Failed logs
        // nothing.
        if (status == FacebookAuthStatus.Success || status == FacebookAuthStatus.AlreadyExists )
        {
            GameManager.Instance.Facebook.ShowShareDialog();
            string eventId = "FBLogin-Connect";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("VIA", "GameOver");
            GameEvents.LogEvent(eventId, parameters);
        }
        else if (status == FacebookAuthStatus.Failed)
        {
            string eventId = "FBLogin-Cancel";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("VIA", "GameOver");
            GameEvents.LogEvent(eventId, parameters);
        }
	}
}

/// <summary>
/// Shows one random string at Start, then another every m_MessageChangeInterval seconds.
/// m_sMesseges needs at least one entry, since Next(0, 0) returns 0.
/// </summary>
public class MessageDisplay : MonoBehaviour {
	public float m_MessageChangeInterval;
	public string[] m_sMesseges;
	public UILabel m_MessageLabel;
	
	void Start()
	{
		ChangeMessage();
		InvokeRepeating("ChangeMessage",m_MessageChangeInterval,m_MessageChangeInterval);
	}
	
	void ChangeMessage()
	{
		// Seeding with the current millisecond (0 to 999) means the same string can come up twice
		// in a row.
		System.Random random = new System.Random(DateTime.Now.Millisecond);
		int iMessageIndex = random.Next(0,m_sMesseges.Length);
		m_MessageLabel.text = m_sMesseges[iMessageIndex];
	}
}

/**
*
*This class manages the main game play
*/
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	//////////////////////////// cached variables //////////////
	// loaded settings
	public float m_fAppVersion;

	// common game stuff
 	public static GameManager Instance; 
	
	public float m_fGameMoveSpeed;  	//Forward travelling speed of the player
	public float m_fGameJumpSpeed;	//Jumping speed of the player

	//Slope tweaks, as we are in 2d things are pretty flatland
	public float m_fOnSlopeSpeedIncreaseFactor;
	
	//Boost for the running
	public float m_fSpeedRunFactor;
	
	public float m_fRetainSpeedInvokeInterval;
	public float m_fRetainSpeedFactor;	
	
	// Dimensions and limits
	public float m_fDistanceOnPlatform;
	public float m_fRespawnTime;
	public bool m_IsAllAiMode;

	//Formula for finding the number of pixels in the distance travelled
	public float m_DistanceDivideFactor;
		
	// Points related
	public float m_PortalPointsMultiplyFactor;
	public int m_iEggHitPoints;
	public int m_iEggDefendPoints;
	public int m_iPortalDefendPoints;
	public int m_iShieldPoints;
	
	public int m_iOneStarPoints;
	public int m_iTwoStarPoints;
	public int m_iThreeStarPoints;

	public int m_iCoinsConversionFactor;
	public int m_iTotalLevelCount;

	//Gamestates and media
	public GameState m_GameState;	
	public GameMode m_GameMode;
	
	// Data retention and deletion
	public bool m_bDeleteSaveData;
	public bool m_UnlockAllLevels;
	public bool m_IsKindle;
	public bool m_bGive10000Coins;
	
	// PlayerStats
	[HideInInspector] public int m_iCoinsCollectedByPlayer;
	[HideInInspector] public int m_iDistanceTravelled;
	[HideInInspector] public string m_sTimeTaken;
	
	//Private vars
	private GameObject m_Player;

	public CharacterSheet[] m_CharacterSheets;
	
	public float m_fGravity;
	public float m_fObstacleFeedBackForce;
	public float m_fEnemyFeedBackForce;

	// Levels settings
	[HideInInspector] public int m_iCurrentLevelNo;
	public int m_CurrentGamePlayLevelNumber;
	public string m_CurrentSceneName;
		
	// Speed control for sense the game, making it slow in slow times
	[HideInInspector] public static float m_fDefaultTimeScale;
	
	//This is the time that the game play lasts, a game can not get longer than this
	public float m_fGameFinishTimeThreshold;
	[HideInInspector] public AsyncOperation m_LoadOperation;
	[HideInInspector] public bool m_CalledChangeLevel;
	[HideInInspector] public string m_sBestTime;

	//This is for collecting all of the level data at runtime
	public List<LevelStats> m_LevelStatsList = new List<LevelStats>();

	//This is holds the podium info for the ending time
	public List<PodiumData> m_TimeChart = new List<PodiumData>();
	
	//This lists all of the players in the game play ( this should be cleared before the game play starts )
	public List<PlayerController> m_InGamePlayers = new List<PlayerController>();
	
	//Thsi just holds all of the platform info
	public List<Transform> m_CurrentLevelPlatformList = new List<Transform>();

	//Material list, for trails atm
	public List<Material> m_PlayerTrailMaterials = new List<Material>();

	private bool m_PlatformListPopulated;
	public bool m_bRetainPower;
	public bool m_bPowerCollectionProbability;

	public Dictionary<string, GameStats> m_GameStats;
	public Guid m_SessionId;
	
	//Level info
	public LevelInfo m_CurrentLevel;

	private List<PowerStruct> _m_PowerCollectionControlList = new List<PowerStruct>();
 	public List<PowerStruct> m_PowerCollectionControlList {
		get { return _m_PowerCollectionControlList; }
		// Assigning the list also pushes each entry's power list to GenericAiInterface, so
		// replacing it must go through this setter rather than the backing field.
		set {
			_m_PowerCollectionControlList = value;
			foreach (var ps in _m_PowerCollectionControlList) {
				GenericAiInterface.PowerUpCollectionList(ps.m_PowerList);
			}
		}
	}

	public GameStats m_HumanStats {
		get {
			GameStats stats = null;
			if (m_GameStats != null) {
				// FirstOrDefault on a dictionary yields a default pair when every entry is AI, and
				// reading .Value off it gives null, so callers must handle a null result.
				stats = m_GameStats.Where(kv => !kv.Value.is_ai).FirstOrDefault().Value;
			}
			return stats;
		}
	}

	//Ingame player reference
	public PlayerController m_IngameHumanPlayer;
	
	// This is where the recording of the player is gonna bve
	public static PlayerStats m_PlayerStats = new PlayerStats();
	
	//Lobby Player Data
	public List<PlayerInfo> m_LobbyPlayers = new List<PlayerInfo>();
	
	///////////////////////////////// INAPP PURCHASE ////////////////////////////////////
	public InAppPurchaseManager InAppPurchase;	
	
	// Music stuff
	public bool m_bIsMenuMusicPlaying;
	
	public bool m_bMusicOn {
		get { return Settings.IsBackgroundMusicOn; }
		set { Settings.IsBackgroundMusicOn = value; }
	}
	
	public bool m_bSoundFXOn {
		get { return Settings.IsSoundFxOn; }
		set { Settings.IsSoundFxOn = value; }
	}

	//FacebookSDK
	public FacebookSDK Facebook;
	public bool IsDragonValeInstalled { get { return IsAppInstalled("com.velvevan.android.dragonvale"); } }
	public bool IsNinJumpDashInstalled { get { return IsAppInstalled("com.velvevan.njdash"); } }
	public bool didStartAdAfterRace = false;
	public bool didTapNextAfterRace = false;
	
	bool IsAppInstalled(string bundleID)
	{
		return CheckIfAndroidAppIsInstalled(bundleID);
	}
	
    private bool CheckIfAndroidAppIsInstalled(string packageName)
    {
        // Assigned but never passed to any call.
        int GET_ACTIVITIES = 0;
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject installed = null; 
		try
		{
			// getLaunchIntentForPackage returns null when the package is absent or has no launcher
			// activity, and an exception leaves installed null too, so both count as not
			// installed.
			installed = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
		}
		catch(UnityEngine.UnityException e)
		{
			Util.Log("UnityException" + e.Message);
		}
		catch (Exception e)
		{
			Util.Log("exception" + e.Message);
		}
		if (null == installed)
			return false;
		else {
			return true;
		}
    }

	// Use this for initialization
	void Awake() 
	{
		Util.Log("[Game Manager] - Awake : " + DateTime.Now.ToString("HH:mm:ss"));

		// Instance is set before the delayed load so other objects can reach the manager during
		// the first 0.2 seconds, even though most fields are still unset.
		Instance = this;

        LocalStorage.Instance.ValidateStorage();
        // The rest of setup runs 0.2 seconds later, after storage has been validated.
        Invoke("LoadGameDetails", 0.2f);
	}
	
	private void LoadGameDetails()
	{
		SocialManager.GetTimeUTC(utc =>
		{
			Util.Log("[GameManager] Server UTC - " + utc);
			Settings.ServerTimestamp = utc;
		});

		Database.MigrateSchemaToLatest();

        Facebook = new FacebookSDK();

        PushNotificationManager.Register();
        InAppPurchase = InAppPurchaseManager.Instance;

        SocialManager.GetSettingsDetailStats(status => {
			Util.Log("IS_DETAILED_STATS_ENABLED - " + status);
			LocalStorage.Instance.SetBool("detailed_stats", status);
		});

        JuneAdColony.getInstance().Initialize();
        //Set the level count
        m_iTotalLevelCount = 25;
		
		// Set the initial timescale
		m_fDefaultTimeScale = Time.timeScale;
		
        FlurrySessionManager.instance.FlurryStartSession();

        //Populate Powerup control list
		m_PowerCollectionControlList = Util.DeSerializeFromResource<List<PowerStruct>>("PowerDistribution");
        
		//Initialize message system
		if (FindObjectOfType(typeof(MessengerHelper)) == null) {
			GameObject go = new GameObject("MessengerHelper");
			go.AddComponent<MessengerHelper>();
			Messenger.AssignMessengerHelper(go);
		}
		
		//Ensure that we are clean, values will be retrieved from the save data db
		if(PlayerProfile.IsFirstTime)
		{
			// Detele the db since this is first time
			PlayerProfile.ClearAll();
			PlayerProfile.Initialize();

			//Set the default values for the music settings
			m_bMusicOn = true;
			m_bSoundFXOn = true;
		}
		
		//Handle the cheats, ie Update the player profile
		Cheats();

		// EV-65 Run the game at 120 fps(max) to get smooth movement even on iPhone 5 and those high res mobiles.
		Application.targetFrameRate = 120;
		// Keep this object in stage, we dont need to reload it
		DontDestroyOnLoad(gameObject);
		
		// Attach to messages so that we can respond / control game flow
		AttachEventListeners();
		
		//Set the gravitational constants
		Physics.gravity = new Vector3(0,-m_fGravity,0);
		
		PopulatePlatforms();

		// Counters are backfilled from the stats table only when the key is missing, so existing
		// totals are never overwritten. A failed query leaves the key absent and it is retried on
		// the next launch.
		if (!LocalStorage.Instance.HasKey("total_races")) {
			int numRaces = 0;
			Util.Log("[GameManager] LoadGameDetails, TOTAL_RACES not found in LocalStorage");
			try {
				object result = Database.ExecuteScalar("SELECT COUNT(*) FROM stats WHERE is_ai=0 AND is_multiplayer=0");
				// COUNT may come back as long or another numeric type, so it is parsed through its
				// string form rather than cast.
				if (result != null && int.TryParse(result.ToString(), out numRaces)) {
					Util.Log("[GameManager] LoadGameDetails, TOTAL_RACES updated to " + numRaces);
					LocalStorage.Instance.SetInt("total_races", numRaces);
				}
			} catch (Exception e) {
				Util.Log ("ERROR " + e.ToString());
			}
		}

		if (!LocalStorage.Instance.HasKey("total_races_won")) {
			int numRacesWon = 0;
			Util.Log("[GameManager] LoadGameDetails, TOTAL_RACES_WON not found in LocalStorage");
			try {
				object result = Database.ExecuteScalar("SELECT COUNT(*) FROM stats WHERE is_ai=0 AND is_multiplayer=0 AND ending_pos=1");
				if (result != null && int.TryParse(result.ToString(), out numRacesWon)) {
					Util.Log("[GameManager] LoadGameDetails, TOTAL_RACES_WON updated to " + numRacesWon);
					LocalStorage.Instance.SetInt("total_races_won", numRacesWon);
				}
			} catch (Exception e) {
				Util.Log ("ERROR " + e.ToString());
			}
		}

		// The profile is fetched only when a valid session has no stored user id. A profile
		// without an "id" stores nothing and is tried again next launch.
		if (Facebook.CheckIfSessionIsValid() && string.IsNullOrEmpty(Facebook.UserId)) {
			Util.Log ("[GameManager] LoadGameDetails, Facebook user id not present, fetching profile");
			Facebook.LoadUserProfile(profile => {
				var facebookUserId = string.Empty;
				if (profile != null && profile.ContainsKey("id")) {
					facebookUserId = (string)profile["id"];
					LocalStorage.Instance.SetString("facebook_user_id", facebookUserId);
				}
				Util.Log("[GameManager] LoadGameDetails, Id-" + facebookUserId);
			});
		}
		
		//Sets the main menu
		SceneManager.ChangeScene(SceneManager.CurrentScene, false);
	}

	private void Start() {
		Application.RegisterLogCallback(HandleException);

		//Set the initial coins
		m_PlayerStats.m_iTotalCoins = PlayerProfile.Coins;

		AudioSource audioSource = GetComponent<AudioSource>();
		// Keeps the menu clip so StartMenuMusic can put it back after StartMusic swaps in another
		// clip.
		_OriginalClip = audioSource.clip;
	}

	// Update is called once per frame
	void Update () {
		//Pop the scenes
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if (SceneManager.CurrentScene == "MainMenu") {
				// The profile is saved through ApplicationOnSuspending before quitting, since
				// Application.Quit may skip the pause callback.
				Etcetera.ShowAlert("Quit", "Do you want to quit the game?", "Yes", "No", delegate(string buttonName) {
					if (buttonName == "Yes") {
						PlayerProfile.ApplicationOnSuspending ();
						Application.Quit();
					}
				});
			}
			else if (m_GameState == GameState.GamePlay || m_GameState == GameState.Pause) {
				Etcetera.ShowAlert("Quit", "Do you want to quit the race?", "Yes", "No", delegate(string buttonName) {
					if (buttonName == "Yes") {
						// Restores the time scale first, because a time freeze or pause may have
						// left it slowed when the race is abandoned.
						Time.timeScale = m_fDefaultTimeScale;
						m_GameState = GameState.Menu;
						SceneManager.PopScene(false);
					}
				});
			}
			else if(m_GameState == GameState.InteractiveNinjaAd) {
				AdManagerScript.CloseAd();
			}
			else {
				SceneManager.PopScene(false);
			}
		}
	}

	//This is for loading the main screen
	private void OnLevelWasLoaded(int levelNo) {
		// The player list is cleared on every scene load because its entries refer to objects
		// destroyed with the old scene.
		m_InGamePlayers.Clear();
		PopulatePlatforms();
	}
	
	//This is for populating the level's platform list, which is
	//used when the player is placing on a platform then registering an obstacle or something to the platform
	private void PopulatePlatforms()
	{
		m_CurrentLevelPlatformList.Clear();
		// FindObjectsOfType returns an empty array when the scene has none, so the list simply
		// ends up empty.
		Platform[] platforms = FindObjectsOfType(typeof(Platform)) as Platform[];
		if(platforms.Length > 0 )
		{
			for(int i = 0; i < platforms.Length; i++)
			{
				m_CurrentLevelPlatformList.Add(platforms[i].transform);
			}
		}
	}
	
	//This function is to handle the cheats we might have
	private void Cheats()
	{
		// Both cheat flags take effect on every launch while set, and the profile is saved either
		// way.
		if(m_bDeleteSaveData)
		{
			RestoreToFactoryDefaults();
		}
		
		if(m_bGive10000Coins)
		{
			PlayerProfile.Coins = 10000;
		}
		
		PlayerProfile.Save();
	}
	
	//following function attach this script to the event handler
	private void AttachEventListeners()
	{
		Messenger.AddListener<GameObject>("LevelComplete",LevelComplete);
		Messenger.AddListener<List<PodiumData>>("UpdatePlayerStats",UpdatePlayerStats);

		//Attach the events
		Messenger.AddListener<GameObject>("StartRace",StartEngine);
 
		Messenger.AddListener<NeutralizerObject>("Neutralize",Neutralizer);
 
		// Marked permanent so these listeners are kept when the messenger clears handlers on a
		// scene change.
		Messenger.MarkAsPermanent("Neutralize");
		Messenger.MarkAsPermanent("StartRace");
		Messenger.MarkAsPermanent("LevelComplete");
		Messenger.MarkAsPermanent("UpdatePlayerStats");
	}
	
	//On Go the single player racers start running and the minimap takes them in
	private void StartEngine(GameObject go)
	{
		if(m_GameMode == GameMode.SinglePlayer)
		{
			foreach (PlayerController player in m_InGamePlayers)
				player.GetComponent<PlatformControllerBase>().StartRunning();
			Minimap.instance.PopulateMinimap(go);
		}
	}
	
	public void PlayerSpawnComplete(GameObject go)
	{
		PlayerController player = go.GetComponent<PlayerController>();
		
		//Add the player to our list
		m_InGamePlayers.Add(player);	
		
		//Sets the human player
		m_IngameHumanPlayer = player;		
	}
	
	public void RegisterGhost(GameObject go)
	{
		PlayerController player = go.GetComponent<PlayerController>();
		m_InGamePlayers.Add(player);
	}
	
	private void LevelComplete(GameObject go)
	{
		//change the game state and
		m_GameState = GameState.Menu;
		
		SceneManager.ChangeScene("WinningScreen", true);
	}
	
	private void UpdatePlayerStats(List<PodiumData> list)
	{
		m_TimeChart.Clear();

		Dictionary<string, string> data = new Dictionary<string, string>();
		for(int i = 0; i < list.Count; i++)
		{
			m_TimeChart.Add(list[i]);
			// Need these for the leaderboard
			foreach (var p in m_InGamePlayers) {
				if (p.m_sPlayerName == list[i].m_sPlayerName) {
					string value = p.m_sPlayerType + "-" + p.m_sPlayerName + "-" + list[i].m_sFinishedTime;
					// Keyed by podium index; if two in-game players share a name, Add throws on
					// the duplicate key.
					data.Add(i.ToString(), value);
				}
			}

		}

		if (m_GameStats != null) {
			foreach (var podium in list) {
				var pd = podium;
				// In multiplayer, podium names without a stats entry are skipped. In single player
				// a missing name throws at the lookups below.
				if (!m_GameStats.ContainsKey(pd.m_sPlayerName)
                    && Instance.m_GameMode == GameMode.Multiplayer) {
					continue;
				}

				switch (pd.m_iFinishedPosition) {
				case 1:
					// Every player's record gets the time for each finishing slot, so each row
					// carries the whole podium, e.g. time_p1 = 52.3 on all four.
					Util.ForEach(m_GameStats, kv => kv.Value.time_p1 = pd.m_fFinishedTimeFloat);
					break;
				case 2:
					Util.ForEach(m_GameStats, kv => kv.Value.time_p2 = pd.m_fFinishedTimeFloat);
					break;
				case 3:
					Util.ForEach(m_GameStats, kv => kv.Value.time_p3 = pd.m_fFinishedTimeFloat);
					break;
				case 4:
					Util.ForEach(m_GameStats, kv => kv.Value.time_p4 = pd.m_fFinishedTimeFloat);
					break;
				}
				m_GameStats[pd.m_sPlayerName].ending_pos = pd.m_iFinishedPosition;
				m_GameStats[pd.m_sPlayerName].player_time = pd.m_fFinishedTimeFloat;

                // update opponent_position
                Util.ForEach(Util.FilterList(m_GameStats, kv => kv.Value.player_name != pd.m_sPlayerName),
                             kv => kv.Value.opponent_positions += pd.m_sPlayerName + ":" + pd.m_iFinishedPosition + "|");

			}

			var stats = new List<GameStats>();
			foreach (var kv in m_GameStats) {
				stats.Add(kv.Value);
			}
			GameStats.HandleGameOver(stats);
		}
	}
	
	//////////////////Event Control stuff////////////////////////
	//Pausing the game helper
	//Pass the messages regarding the game state
	public void ChangeGameState(GameState gameState)
	{
		m_GameState = gameState;
		
		//Start and stop the music
		if(gameState == GameState.Menu && !m_bIsMenuMusicPlaying)
		{
			StartMenuMusic();
		}
		
		// Music stops only when entering gameplay or an ad; pause and other states leave it
		// playing.
		if( gameState == GameState.GamePlay && m_bIsMenuMusicPlaying)
		{
			StopMenuMusic();
		}
		
		if( gameState == GameState.InteractiveNinjaAd && m_bIsMenuMusicPlaying)
		{
			StopMenuMusic();
		}
	}

	//this is the loader method
	public void ChangeLevel(int levelNumber)
	{
		//Copy the power distribution for this zone to be the level's power distribution
		m_CurrentGamePlayLevelNumber = levelNumber;
		// Goes through the property setter so the AI side receives the zone's power lists before
		// the loading scene starts.
		m_PowerCollectionControlList = ZoneManager.GetLevelInfoByLevelNumber(levelNumber).PowerDistribution;
		Application.LoadLevel("Loading");
	}
	
	public void ChangeScene(string sceneName)
	{
		m_CurrentSceneName = sceneName;
		Application.LoadLevel("Loading");
	}
	
	public void PauseGame()
	{
		m_GameState = GameState.Pause;
	}
	
	public void ResumeGame()
	{
		m_GameState = GameState.GamePlay;
	}
	
	public LevelStats GetLevelStats(int levelNumber)
	{
		return Util.FirstOrDefault(m_LevelStatsList, ls => ls.m_iLevelNumber == levelNumber);
	}

	//Menu music helpers
	private AudioClip _OriginalClip;
	
	public void StartMenuMusic()
	{
		if (m_bMusicOn && !m_bIsMenuMusicPlaying) {
			AudioSource audioSource = GetComponent<AudioSource>();
			// Menu music always plays at 0.2 volume, whatever StartMusic last used.
			audioSource.volume = 0.2f;
			audioSource.clip = _OriginalClip;
			audioSource.Play ();
			m_bIsMenuMusicPlaying = true;
		}
	}
	
	//Stop the music
	public void StopMenuMusic()
	{
		GetComponent<AudioSource>().Stop();
		m_bIsMenuMusicPlaying = false;
	}
	
	public void StartMusic(string fileName, float volume) {
		// Shares the playing flag with the menu music, so it does nothing while menu music plays,
		// and StopMenuMusic also stops this track.
		if (m_bMusicOn && !m_bIsMenuMusicPlaying) {
			AudioSource audioSource = GetComponent<AudioSource>();
			audioSource.volume = volume;
			audioSource.clip = Resources.Load<AudioClip>(fileName);
			audioSource.Play ();
			m_bIsMenuMusicPlaying = true;
		}
	}
	
	public void PlaySoundEffect(AudioClip clip)
	{
		if(m_bSoundFXOn)
			GetComponent<AudioSource>().PlayOneShot(clip);
	}

	
	public void PlaySoundEffectForFile(string filename)
	{
		AudioClip clip = Resources.Load<AudioClip>(filename);
		PlaySoundEffect(clip);
	}
	
	public void Neutralizer(NeutralizerObject sender)
	{
		//The time freeze is not working for multiplayer mode
		if (m_GameMode == GameMode.Multiplayer) {
			return;
		}

		string ExtraCommandParam = string.Empty;
		string neutralizedRanks = string.Empty;
		string playerStates = string.Empty;

		foreach (PlayerController pc in m_InGamePlayers) {
			//Neutralize the remaining oiks
			if (sender.m_Player.m_iPlayerID != pc.m_iPlayerID) {
				// Ranks and states are joined with a leading "-" each, e.g. ranks 2 and 4 give
				// "-2-4".
				neutralizedRanks += "-" + pc.m_iPlayerCurrentRank.ToString ();
				playerStates += "-" + pc.m_sPlayerState;
				pc.Neutralize (PowerUpType.TimeFreeze);
				// Throws when a player in the list has no entry in m_GameStats.
				GameManager.Instance.m_GameStats [pc.m_sPlayerName].hit_by_timefreeze++;
			}
		}
		
		object[] result = new object[]{sender.m_Player.m_iPlayerCurrentRank, "TimeFreeze", neutralizedRanks, playerStates};
		
		sender.m_Player.BroadcastMessage("PowerHit", result, SendMessageOptions.DontRequireReceiver);
		
		//Apply Filter, need a refference to the main camera
		Messenger.Broadcast<bool>("TimeSlowEffect", true);
		ExtraCommandParam = sender.m_Player.m_sPlayerName + " slowed down time" ;
		Messenger.Broadcast<string>("UpdateConsoleWindow", ExtraCommandParam);
	}
	
	//Global info
	//This is to return the family name, We have 2 sets of oik packs and we need to
	//figure this upon the runtime
	public string GetFamilyNameForCharacter(string characterName)
	{
		foreach(var characterSheet in m_CharacterSheets)
		{
			// Compared without case, but the stored family name is returned, so callers get the
			// sheet's own casing.
			if(characterSheet.m_sCharacterFamily.ToLower() == characterName.ToLower())
			{
				return characterSheet.m_sCharacterFamily;
			}
		}
		
		//Some how we did not find a match the return the first oik pack
		return m_CharacterSheets[0].m_sCharacterFamily;
	}
	
	//This method loads the generic player prefab for the given player kind
	public GameObject GetGenericPlayerPrefabByMode(GameMode gameMode, bool isPlayerAI)
	{
		GameObject playerPrefab = null;
			if(isPlayerAI)
			{
				playerPrefab = (GameObject)Resources.Load("Characters/GenericAIPlayer");
			}
			else
			{
				playerPrefab = (GameObject)Resources.Load("Characters/GenericPlayer");
			}

		return playerPrefab;
	}
	
	public GameObject GetCharacterSheetByName(string characterName)
	{
		foreach(CharacterSheet cs in m_CharacterSheets)
		{
			//Compare the strings
			if(cs.m_sCharacterFamily.ToLower() == characterName.ToLower())
			{
				//Load up the CharacterAtlases
				string path = string.Format("CharacterAtlases/{0}/{1}", cs.m_CollectionName, cs.m_CollectionName);
				return (GameObject)Resources.Load(path);
			}
		}
		
		//This part means that something went wrong
		string defaultPath = string.Format("CharacterAtlases/{0}/{1}", m_CharacterSheets[0].m_CollectionName, m_CharacterSheets[0].m_CollectionName);
		return (GameObject)Resources.Load(defaultPath);
	}
	
	
	public GameObject GetPlayerPrefab(PlayerInfo playerInfo, GameMode gameMode, bool isPlayerAI)
	{
		GameObject playerPrefab = GetGenericPlayerPrefabByMode(gameMode, isPlayerAI);

		// Set character name
		PlayerController playerNew = playerPrefab.GetComponent<PlayerController>();
		playerNew.m_sCharacterName = playerInfo.m_sCharacterName;
		
		if(gameMode == GameMode.SinglePlayer)
		{
			//For single player games just set the instance now
			SetPlayerInstance(playerInfo, playerPrefab);
		}
		
		return playerPrefab;
	}
	
	public void SetPlayerInstance(PlayerInfo playerInfo, GameObject playerInstance)
	{
		PlayerController playerController = playerInstance.GetComponent<PlayerController>();
		
		playerController.m_sCharacterName = playerInfo.m_sCharacterName;
		playerController.m_sPlayerName = playerInfo.m_sPlayerName;
		
		//Load in the correct atlas
		GameObject cs = GetCharacterSheetByName(playerInfo.m_sCharacterName);


        Util.Log("[GameManager] SetPlayerInstance CharacterName - " + playerInfo.m_sCharacterName);
		tk2dSpriteAnimator playerAnimatedSprite = playerInstance.GetComponent<tk2dSpriteAnimator>();
		tk2dSpriteCollectionData collection = cs.GetComponent<tk2dSpriteCollectionData>();
		
		//Setup the animations
		//Animation files and naming conventions
		GameObject animationLibraryContainer = (GameObject)Resources.Load(string.Format("CharacterAnimations/{0}SpriteAnimation", GetFamilyNameForCharacter(playerInfo.m_sCharacterName)));
		
		//Add the new animation library
		playerAnimatedSprite.Library = animationLibraryContainer.GetComponent<tk2dSpriteAnimation>();

		//Set the default clip
		playerAnimatedSprite.DefaultClipId = playerAnimatedSprite.GetClipIdByName(playerInfo.m_sCharacterName + "Run");
		playerAnimatedSprite.Play (playerInfo.m_sCharacterName + "Run");
		
		//Also set the trails
		foreach(PlayerTrail trail in playerController.m_TrailObjectArray)
		{
			tk2dSprite sprite = trail.GetComponent<tk2dSprite>();
			// Frame index 1 of the character's collection is used for every trail sprite.
			sprite.SetSprite(collection, 1);
		}
		
		AnimationControl playerAnimationControl = playerInstance.GetComponent<AnimationControl>();
		playerAnimationControl.m_PlayerAnimatedSprite = playerAnimatedSprite;
		playerAnimationControl.m_sPlayerAtlas = playerInfo.m_sCharacterName;
		
		playerAnimatedSprite.enabled = true;
	}
	
	//Given the name of the player it returns the trail material required for the collection
	public Material GetPlayerTrailMaterialByName(string characterName)
	{
		string trailName = characterName + "Trail";
		foreach(Material trailMaterial in m_PlayerTrailMaterials)
		{
			if(trailMaterial.name == trailName)
			{
				//return this material
				return trailMaterial;
			}
		}
		return null;
	}
	
	#region Resetting Data
	//This function clears all of the game data and restore the state to factory defaults
public static void RestoreToFactoryDefaults()
	{
		Debug.LogWarning("[!!! WARNING !!!] Restoring to Factory Defaults");
        // Order matters: the database is removed and rebuilt before the profile reinitializes on
        // the new schema.
        LocalStorage.Instance.DeleteAll();
		Database.Delete();
		Database.MigrateSchemaToLatest();
		//Reinitalize the player profile
		PlayerProfile.Initialize();
		// Uses Instance, so this static method needs a live GameManager.
		Instance.m_bMusicOn = true;
		Instance.m_bSoundFXOn = true;
	}

	#endregion

    private void OnApplicationQuit()
    {
        // Save happens on quit, pause and any unhandled exception, so progress survives a crash.
        LocalStorage.Instance.SaveWithHash();
    }

    //For unity exception handling
    protected void HandleException(string condition, string stackTrace, LogType type)
    {
        // Only exceptions trigger a save; errors and asserts are ignored.
        if (type == LogType.Exception)
        {
            Util.Log("[GameManager] Unhandled exception occured");
            LocalStorage.Instance.SaveWithHash();
         
        } 
    }

    void OnApplicationPause(bool pause) {
        Util.Log("*** OnApplicationPause - " + pause);
        if (pause)
        {
            TinyRunApplicationToBackground();
        }
        else
        {
            TinyRunApplicationToForeground();
        }
    }

    /// <summary>
    /// Tasks when the application is running in the background
    /// </summary>
    void TinyRunApplicationToBackground()
    {
        Util.Log("*** TinyRunApplicationToBackground () ");
        PlayerProfile.ApplicationOnSuspending();
        FlurrySessionManager.instance.FlurryEndSession();
        LocalStorage.Instance.SaveWithHash();
    }

    public static DateTime LAST_ON_FOCUS_TIMESTAMP = DateTime.Now;

    /// <summary>
    /// Tasks when the application is running in the foreground
    /// </summary>
    void TinyRunApplicationToForeground()
    {
        Util.Log("*** TinyRunApplicationToForeground () ");
        // Checked on every resume, so a forced update prompt shows again each time the app returns
        // to the foreground.
        CheckForceUpdate();

        LocalStorage.Instance.ValidateStorage();

        InAppPurchaseManager.Instance.RequestProductData();

        // get server timestamp 
        SocialManager.GetTimeUTC(ts => {
            Util.Log("Fetched timestamp from server - " + ts);
            Settings.ServerTimestamp = ts;
        });

        LAST_ON_FOCUS_TIMESTAMP = DateTime.Now;

	    if (FlurrySessionManager.FlurrySessionEnded) 
	    {
		    FlurrySessionManager.instance.FlurryStartSession();
	    }
		
		// The install flag is cleared only once the app is found, so the check repeats on every
		// resume until then.
		if(Settings.IsTappedOnInstallButtonOfDVall)
		{
			Util.Log("[*** NINJUMP CLASSIC ***] IsTappedOnInstallButtonOfDVall : TRUE "); 		
			if(IsDragonValeInstalled)
			{
				Util.Log("[*** NINJUMP CLASSIC ***] IsDragonValeInstalled : TRUE "); 
				GameEvents.LogEvent(
					"DVAppInstalled", 
					new Dictionary<string, string>
					{
						{"VIA", Constants.adType==Constants.AdType.HatchAd? "Hatch" : "Race"}
					}
				);
				
				Settings.IsTappedOnInstallButtonOfDVall = false;
			}
			if(IsNinJumpDashInstalled)
			{
				Util.Log("[*** NINJUMP CLASSIC ***] IsDragonValeInstalled : TRUE "); 
	            GameEvents.LogEvent("NJDashInstalled");
				Settings.IsTappedOnInstallButtonOfDVall = false;
			}
		}
		
		if (Settings.IsTappedOnInstallButtonOfNJDash) 
		{
			Util.Log("[*** NINJUMP CLASSIC ***] IsTappedOnInstallButtonOfNinjump : TRUE "); 
			if (IsNinJumpDashInstalled) 
			{
				Util.Log("[*** NINJUMP CLASSIC ***] IsNinJumpDashInstalled : TRUE "); 
				GameEvents.LogEvent("NJDashInstalled");
				Settings.IsTappedOnInstallButtonOfNJDash = false;
			} 
			if(Settings.IsTappedOnInstallButtonOfNJDash && IsNinJumpDashInstalled)
			{
				Util.Log("[*** NINJUMP CLASSIC ***] IsNinJumpDashInstalled : TRUE "); 
				GameEvents.LogEvent("NJDashInstalled");
				Settings.IsTappedOnInstallButtonOfNJDash = false;
			}
 		}
    }

    //Check for the new version
    public void CheckForceUpdate()
    {
        SocialManager.GetLatestVersion((version, forceUpdate) =>
        {
            Util.Log("[GameManager] CheckForceUpdate - version: " + version + " forceUpdate: " + forceUpdate);
            // A prompt appears only when the update is forced and the server version is strictly
            // greater than m_fAppVersion.
            if (forceUpdate && version > m_fAppVersion)
            {
                Etcetera.ShowAlert("Update Required",
                    "Please install the latest update to continue enjoying the game!", 
                    "Update", 
                    response => {
                        if (response == "Update") {
                            // take to Play Store.
                            Application.OpenURL("http://bit.ly/tinyrunandroid");
                        } else {
                            Application.Quit();
                        }
                    });
            }
        });
    }
}

[System.Serializable]
public class PlayerNames
{
	public int m_PlayerId;
	public string m_sPlayerName;
	public bool m_bTaken;
	
	//Each player comes with a compatible atlas
	public UIAtlas m_AssociatedAtlas;
	//Save this in the player profile
	public bool m_bPlayerLocked;
}

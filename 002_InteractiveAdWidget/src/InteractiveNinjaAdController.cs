/*
 * Runs an in-ad mini game: a challenges popup, a 3-2-1 countdown, then a run where taps make the
 * ninja jump and timed spawns send shields, birds or wall enemies from either wall. Start wires
 * NGUI clicks and four Messenger messages. The try tap chains Invoke calls into StartGame, which
 * opens the spawn loop in Update. NinjaDied leads to Reset, which writes the run's score into
 * Settings for the win or lose clip to read and shows one of them. Their buttons broadcast back
 * here to retry, to show the install clip, or to Close, which leaves by a route that depends on
 * how the ad was entered.
 */
using System;
using UnityEngine;
using InteractiveAdWidget;



public class InteractiveNinjaAdController : MonoBehaviour {
	
	public GameObject m_QUARONEX_Objects;
    public GameObject m_LeftWallAnchor;
    public GameObject m_RightWallAnchor;
    
    public GameObject m_WinAnimation;
    public GameObject m_LoseAnimation;
    public GameObject m_InstallAnimation;
	
    public GameObject m_BirdPowerPrefab;
    public GameObject m_ShieldPowerPrefab;
    
    public WallScript[] Walls;
    GameObject Enemy;
    public NinjaScript Ninja;
    public GameObject EnemyPrefab;
    public ChallengesScript ChallengesPopup;

	public GameObject RightEnemySpawnPlaceholder;
    public GameObject LeftEnemySpawnPlaceholder;
    public GameObject StatLabelsGroup;

    public UILabel DistanceLabel;
    public UILabel JumpsLabel;

    public GameObject CloseButton;
    
    public GameObject PlayButton;
    public UILabel PlayButtonLabel;
	
    public GameObject LaundryLine;

    public bool showLogs;    
    
    public GameObject StartLabelsContainer;
    public GameObject CountDownImageContainer;
    public UISprite CountDownImage;
    
    public GameObject TryOurMiniGameLabelContainer;
    
    /// <summary>
    /// Arms the spawn loop. Update clears it and schedules SpawnEnemy, and SpawnEnemy sets it
    /// again, so spawns keep coming one scheduled call at a time until NinjaDied clears it.
    /// </summary>
    bool canInvokeSpawnEnemy;
    /// <summary>
    /// True while a delayed Fire is queued, so repeated taps mid-jump queue only one.
    /// </summary>
    bool isFireSet;
    /// <summary>
    /// Set after a shield spawn so the next spawn cannot be another shield.
    /// </summary>
    bool preInvokeSpawnShild;
    
    bool isShowingChallengesPopup { get { return ChallengesPopup.gameObject.activeSelf; } }
    bool shouldIncrementDistance = true;
    /// <summary>
    /// Lets Update swallow the first qualifying press of the run.
    /// </summary>
    bool jumpEnabled = true;
    /// <summary>
    /// Once false, Update only runs the lose-clip timer above its check. Nothing in this class sets
    /// it back to true.
    /// </summary>
    bool ShouldUpdate = true;
    
    bool ShouldSpawnEnemy { get { return Enemy == null && canInvokeSpawnEnemy; } }

    /// <summary>
    /// True while the lose clip is showing. The next button handler uses it to tell skip from next.
    /// </summary>
    bool isLostQuaronexAnimPlay = false;
    /// <summary>
    /// Seconds to wait on the lose clip's last frame before the install clip replaces it.
    /// </summary>
    float fAutoPlayInstallAnim = 3.0f;
	

	void Start()
    {
        // Resets the shared flags, so the first lose clip keeps its skip and retry buttons. The
        // win/lose clip script reads these flags each frame.
        Settings.isHideSkipButtonOnLostAni = false;
        Settings.isCharacterChallengeVisible = false;
        
        // These messages come from the button scripts on the movie clips, such as NextButtonScript
        // and RetryButtonScript.
        Messenger.AddListener("QUARONEX_NEXT_BUTTON_TAPPED", QuaronexNextButtonPress);
        Messenger.AddListener("QUARONEX_RETRY_BUTTON_TAPPED", QuaronexRetryButtonPress);
        Messenger.AddListener("QUARONEX_CLOSE_BUTTON_TAPPED", QuaronexCloseButtonPress);
        Messenger.AddListener("QUARONEX_INSTALL_BUTTON_TAPPED", QuaronexInstallButtonPress);        
        
        
        Settings.RaceCount = 0;
        // Tells apart the after-race entries from every other entry. The same two flags later
        // steer Close.
        if (GameManager.Instance.didStartAdAfterRace || GameManager.Instance.didTapNextAfterRace) {
            GameEvents.LogEvent("InteractiveAd_ImpressionAfterRace");
        }
        else {
            GameEvents.LogEvent("InteractiveAd_ImpressionTappedFreeCharacter");
        }

        GameManager.Instance.ChangeGameState(GameState.InteractiveNinjaAd);

        PlayMenuMusic();

        StartLabelsContainer.SetActive(false);
        CountDownImageContainer.SetActive(false);

        LocalStorage.Instance.SetBool("CharacterChallengeCompleted", false);
        
        UIEventListener.Get(CloseButton).onClick += CloseButtonTapped;
        UIEventListener.Get(PlayButton).onClick += PlayButtonTapped;
        
        ChallengesPopup.DisplayChallenges();
	
        // Stays hidden until StartGame runs at the end of the countdown.
        StatLabelsGroup.SetActive(false);
	}

    void PlayMenuMusic()
    {
        GameManager.Instance.StartMusic("menu", 1.0f);
    }

    void CloseButtonTapped(GameObject go)
    {
        GameEvents.LogEvent("InteractiveAd_ClosedBeforeChallenges");
        Close();
    }

    /// <summary>
    /// Leaves the ad by the route it was entered. From after a race in single player, it charges
    /// one energy point and restarts the current level. If the player tapped next after a race, it
    /// goes back to the zone selection menu. Otherwise it pops the scene.
    /// </summary>
    void Close()
    {
        GameManager.Instance.StopMenuMusic();
        
        if (GameManager.Instance.didStartAdAfterRace) {
            GameManager.Instance.didStartAdAfterRace = false;
            // In any other game mode this branch only clears the flag and stops the music.
            if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer) {
                GameManager.Instance.m_GameStats = new System.Collections.Generic.Dictionary<string, GameStats>();
                GameManager.Instance.m_SessionId = Guid.NewGuid();
                // Starts the refill clock only when energy was full. For example, 5 of 5 sets the
                // refill time to now and then drops to 4.
                if (PlayerProfile.CurrentEnergyPoints == PlayerProfile.MaxEnergyPoints)
                {
                    PlayerProfile.LastEnergyRefillTime = DateTime.Now;
                }
                
                PlayerProfile.CurrentEnergyPoints -= 1;
                PlayerProfile.LastPlayedTime = DateTime.Now;
                
                string argName ="Energy-Lost";
                
                System.Collections.Generic.Dictionary<string, string> argCustomProps= new System.Collections.Generic.Dictionary<string, string>();
                argCustomProps.Add("VIA", "Replay");
                argCustomProps.Add("LS", GameManager.Instance.m_CurrentGamePlayLevelNumber.ToString());
                GameEvents.LogEvent( argName, argCustomProps );
                
                
                GameManager.Instance.ChangeGameState(GameState.GamePlay);
                GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
            }
        }
        else {
            if (GameManager.Instance.didTapNextAfterRace) {
                GameManager.Instance.didTapNextAfterRace = false;
                if (FindObjectOfType(typeof(GameManager)) != null) {
                    GameManager.Instance.m_LobbyPlayers.Clear();
                    GameManager.Instance.ChangeGameState(GameState.Menu);
                    SceneManager.PopSceneTo("ZoneSelectionScene", true);
                }
            }
            else {
                SceneManager.PopScene(false);
            }
        }
    }

    void PlayButtonTapped(GameObject go)
    {
        CloseButton.SetActive(false);
        
        // The label text picks the action. "try" starts the countdown. "close" and any other text
        // end the game part: Update stops, the popup hides and the laundry line is destroyed.
        // Those two cases differ only in the logged event.
        if (PlayButtonLabel.text != "try") {
            if (PlayButtonLabel.text == "close") {
                GameEvents.LogEvent("InteractiveAd_AfterTryTapped_Close");
            }
            else {
                GameEvents.LogEvent("InteractiveAd_AfterTryTapped_Claim");
            }
            
            ShouldUpdate = false;
            
            ChallengesPopup.gameObject.SetActive(false);
            
            Destroy(LaundryLine);
        }
        else {
            // challeneges popup is active, tapping try will send us here
            
            GameEvents.LogEvent("InteractiveAd_TappedTry");
            
            TryOurMiniGameLabelContainer.SetActive(false);
            
            GameManager.Instance.StopMenuMusic();
            GameManager.Instance.StartMusic("megamix", 1.0f);
            
            ChallengesPopup.gameObject.SetActive(false);
            
            // Begins the countdown that ends in StartGame about three seconds later.
            AnimateStartLabels();
        }
    }
    
    
    void AnimateStartLabels()
    {
        StartLabelsContainer.SetActive(true);
        
        // Adds a new TweenScale on every call. The later steps fetch one with GetComponent and
        // restart it.
        TweenScale ts = CountDownImageContainer.AddComponent<TweenScale>();
        ts.from = Vector3.one;
        ts.to = Vector3.zero;
        ts.duration = 0.75f;
        
        CountDownImageContainer.SetActive(true);
		
        // The first shrink from scale 1 to 0 over 0.75 s shows whatever sprite is already set.
        // Each step then waits one second for the next.
        ts.Play(true);

        Invoke("AnimateLabel2", 1.0f);
    }

    void AnimateLabel2()
    {
        // Rewinds the tween to scale 1 before swapping the sprite, so each number shrinks again
        // from full size.
        TweenScale ts = CountDownImageContainer.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        CountDownImage.spriteName = "two";
        ts.Play(true);

        Invoke("AnimateLabel1", 1.0f);
    }

    void AnimateLabel1()
    {
        TweenScale ts = CountDownImageContainer.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        CountDownImage.spriteName = "one";
        ts.Play(true);

        Invoke("StartGame", 1.0f);
    }
    
    /// <summary>
    /// Ends the countdown. It also runs again on retry through TryAgainButtonTapped. Setting
    /// canInvokeSpawnEnemy lets the next Update schedule the first spawn.
    /// </summary>
    void StartGame()
    {
        Ninja.startCountingJumps = true;
        StartLabelsContainer.SetActive(false);
        
        StatLabelsGroup.SetActive(true);

        canInvokeSpawnEnemy = true;
    }
    
    void GetNinJumpButtonTapped(GameObject go)
    {
        GameEvents.LogEvent("InteractiveAd_InstallTapped");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.minigame&referrer=utm_source%3Djune%26utm_medium%3Dadnet%26utm_content%3DnativeAd");
        Close();
    }
    
    /// <summary>
    /// Runs 0.2 s after a tap that landed mid-jump and jumps again. It clears isFireSet so a later
    /// tap can queue another.
    /// </summary>
    void Fire()
    {
        CancelInvoke("Fire");
        isFireSet = false;
        Ninja.Jump();
    }
    
	void Update ()
    {
        // Runs before the ShouldUpdate check so it still ticks after the game part stops. It only
        // counts down once a retry has set isHideSkipButtonOnLostAni and the lose clip sits on its
        // last frame. After 3 s it swaps in the install clip.
        if (isLostQuaronexAnimPlay) {
            if (Settings.isHideSkipButtonOnLostAni) { 
                if (m_LoseAnimation.GetComponent<QUARONEXMovieClip>().getCurrentFrameNumber() == m_LoseAnimation.GetComponent<QUARONEXMovieClip>().getFramesCount()) {
                    fAutoPlayInstallAnim -= Time.deltaTime; 
                    if (fAutoPlayInstallAnim < 0.0f) {
                        isLostQuaronexAnimPlay = false;
                        m_LoseAnimation.SetActive(false);
                        m_InstallAnimation.SetActive(true);
                    }
                }
            }
        }
        
        
		if (!ShouldUpdate) {
            return;
        }

        if (shouldIncrementDistance && !isShowingChallengesPopup) {
            // Adds half a unit plus the frame time on every frame, so the rate depends on frame
            // rate. At 60 fps that is about 0.517 per frame, roughly 31 per second.
            Ninja.distance += Time.deltaTime+0.5f;
            DistanceLabel.text = string.Format("Run : {0:0} M", Ninja.distance);
            JumpsLabel.text = string.Format("Bonus Run : {0}", Ninja.iCollectPowerUpCount);
        }

        // A press counts only while the popup is hidden and no power is active.
        bool isOneTimeFireInputActive = Input.GetMouseButtonDown(0) && !isShowingChallengesPopup && !Ninja.isPowerActive;
        
        // skip first jump when jumping is first enabled
        if (jumpEnabled && isOneTimeFireInputActive) {
            // jumpEnabled is never set true again here, so only the very first qualifying press is
            // swallowed, even across retries.
            jumpEnabled = false;
            isOneTimeFireInputActive = false;
        }
        
        if (isOneTimeFireInputActive) {
            Ninja.Jump();
        }
        
        // Checked after the Jump call above. If the ninja then reports isJumping, a second jump is
        // queued 0.2 s later.
        if (isOneTimeFireInputActive && !isFireSet && Ninja.isJumping) {
            isFireSet = true;
            Invoke("Fire", 0.2f);
        }
        
        // The delay band depends on distance. For example, 250 gives 2–4 s and 1500 gives 2–3 s.
        // At exactly 3000 no branch matches and delay stays 0.
        if (canInvokeSpawnEnemy)
        {
            canInvokeSpawnEnemy = false;
            float delay = 0;
            
            if (Ninja.distance < 100) {
                delay = UnityEngine.Random.Range(1.0f, 2);
            }
            else if (Ninja.distance < 400) {
                delay = UnityEngine.Random.Range(2.0f, 4);
            }
            else if (Ninja.distance < 1000) {
                delay = UnityEngine.Random.Range(1.0f, 4);
            }
            else if (Ninja.distance < 2000) {
                delay = UnityEngine.Random.Range(2.0f, 3);
            }
            else if (Ninja.distance < 3000) {
                delay = UnityEngine.Random.Range(1.0f, 3);
            }
            else if (Ninja.distance > 3000) {
                delay = UnityEngine.Random.Range(1.0f, 2);
            }
             
            Invoke("SpawnEnemy", delay);
        }
	}
    
    private void SpawnEnemy()
    {
        // Re-arms the loop at once, so Update schedules the next spawn on its next frame.
        canInvokeSpawnEnemy = true; 
        
		// POWER UPS
        
        if (UnityEngine.Random.Range(100, 1000) < 150 && !preInvokeSpawnShild)  // 5% TO SPAWN POWER UPS
        {
            // Shield
            preInvokeSpawnShild = true;
            
            // Int Range(100, 1000) yields 100–999, so the shield branch takes 50 of 900 values,
            // about 5.6%. Here Range(1, 5000) yields 1–4999, and below 2500 picks the left wall:
            // 2499 of 4999 values.
            int iWallLeftOrRight = UnityEngine.Random.Range(1, 5000);
            
            GameObject wall = iWallLeftOrRight < 2500 ? LeftEnemySpawnPlaceholder : RightEnemySpawnPlaceholder;
            
            GameObject shield = (GameObject)GameObject.Instantiate(m_ShieldPowerPrefab);
            shield.name = "Shield";
            shield.transform.parent = gameObject.transform;      
            shield.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            Vector3 pos = wall.transform.position;
            // Takes the wall placeholder's x and y but the ninja's depth, so the spawn sits in the
            // ninja's plane.
            pos.z = Ninja.transform.position.z;
            shield.transform.position = pos;           
        }
        else{ // BIRD
            
            // Any non-shield spawn allows a shield again next time.
            preInvokeSpawnShild = false;
            
            // Range(1, 150) yields 1–149, so a bird comes on 74 of 149 values, just under half.
            // Otherwise a wall enemy spawns.
            bool bIsBird = UnityEngine.Random.Range(1, 150) < 75 ? true : false;
            
            if (bIsBird) {
                int iWallLeftOrRight = UnityEngine.Random.Range(1, 5000);
                
                GameObject wall = iWallLeftOrRight < 2500 ? LeftEnemySpawnPlaceholder : RightEnemySpawnPlaceholder;
                
                GameObject bird = (GameObject)GameObject.Instantiate(m_BirdPowerPrefab);
                bird.name = "Bird";
                bird.transform.parent = gameObject.transform;      
                bird.transform.localScale = new Vector3(1f, 1f, 1f);
                Vector3 pos = wall.transform.position;
                pos.z = Ninja.transform.position.z;
                bird.transform.position = pos;
                
                // A bird from the left wall keeps rotation 0 and moves right. One from the right
                // wall is turned 180° about y.
                bird.transform.Rotate(new Vector3(0, iWallLeftOrRight < 2500 ? 0 : 180, 0));
                
                bird.GetComponent<BirdFlySprite>().movingRight = iWallLeftOrRight < 2500 ? true : false;
                
                bird.GetComponent<BirdFlySprite>().leftWallNinjaPlaceholder = LeftEnemySpawnPlaceholder;
                bird.GetComponent<BirdFlySprite>().rightWallNinjaPlaceholder = RightEnemySpawnPlaceholder;
            }
            else{ // WALL JUMP CHARACTER
                
                int iWallLeftOrRight = UnityEngine.Random.Range(1, 5000);
                
                GameObject wall = iWallLeftOrRight < 2500 ? LeftEnemySpawnPlaceholder : RightEnemySpawnPlaceholder;
                
                // Only this branch assigns Enemy. Copying the prefab's scale and sprite size keeps
                // the clone the prefab's size once it is parented here.
                Enemy = (GameObject)GameObject.Instantiate(EnemyPrefab, wall.transform.position, EnemyPrefab.transform.rotation);
                Enemy.transform.parent = gameObject.transform;
                
                Enemy.GetComponent<BoxCollider>().enabled = true;
                Enemy.transform.localScale = EnemyPrefab.transform.localScale;
                
                Enemy.GetComponent<UISprite>().width = EnemyPrefab.GetComponent<UISprite>().width;
                Enemy.GetComponent<UISprite>().height = EnemyPrefab.GetComponent<UISprite>().height;
                
                Vector3 pos = wall.transform.position;
                pos.z = Ninja.transform.position.z;
                Enemy.transform.position = pos;
                
                Enemy.GetComponent<EnemyScript>().isStarMoveInRightSide = iWallLeftOrRight < 2500 ? true : false;
                
                Enemy.GetComponent<EnemyScript>().NinjaLeftWallPlaceHolder = LeftEnemySpawnPlaceholder;
                Enemy.GetComponent<EnemyScript>().NinjaRightWallPlaceHolder = RightEnemySpawnPlaceholder;
                
                // Enemies from the right wall are mirrored by negating x scale.
                if (wall != LeftEnemySpawnPlaceholder) {
                    Vector3 sc = Enemy.transform.localScale;
                    sc.x *= -1;
                    Enemy.transform.localScale = sc;
                }
                
                Enemy.GetComponent<UISprite>().enabled = true;
            }
        }
        
        
        
        
        
    }

    /// <summary>
    /// Reverses the laundry line's speed by flipping its sign. Stops distance counting and cancels
    /// any pending spawn, then scores the run one second later in Reset.
    /// </summary>
    public void NinjaDied()
    {
        LaundryLine.GetComponent<ExtrasItemsScript>().m_speed = -LaundryLine.GetComponent<ExtrasItemsScript>().m_speed;
        
        shouldIncrementDistance = false;
        canInvokeSpawnEnemy = false;
        CancelInvoke("SpawnEnemy");
        Invoke("Reset", 1);
    }
    
    void Reset()
    {
        PlayMenuMusic();

        StopWallScrolling();
        
        Messenger.Broadcast<float>("CHANGE_GAME_SPEED", Constants.GAME_OVER_GAME_SPEED);
        
        // Casting truncates the distance, for example 1234.9 to 1234. The win/lose clip script
        // reads these values every frame.
        Settings.NinjaCoverDistance = (int)Ninja.distance;
        Settings.NinjaCollectCoines = Ninja.iCollectPowerUpCount;
        
        int noOfChallengesCompleted;
        ChallengesPopup.SetStats(Ninja.distance, Ninja.iCollectPowerUpCount, out noOfChallengesCompleted);
        
        // SetStats reports the completed challenges. Exactly 2 counts as a win, and any other
        // count shows the lose clip with the 3 s auto-advance timer reset.
        if (noOfChallengesCompleted == 2) {
            GameEvents.LogEvent("InteractiveAd_ChallengesSuccess");
            
            isLostQuaronexAnimPlay = false;
            m_WinAnimation.SetActive(true);
        }
        else {
            GameEvents.LogEvent("InteractiveAd_ChallengesFailure");
            
            m_LoseAnimation.SetActive(true);
            isLostQuaronexAnimPlay = true;
            fAutoPlayInstallAnim = 3.0f;
        }

        CloseButton.SetActive(false);
        StatLabelsGroup.SetActive(false);
    }
    
    // wall controls
    
    public void ChangeWallScrollDirection(WallScript.Direction dir)
    {
        // These four helpers apply the same call to each wall in Walls. An empty array makes them
        // do nothing.
        for(int i = 0; i < Walls.Length; i++) {
            Walls[i].SetDirection(dir);
        }
    }
    
    public void ChangeWallSpeed(float plusThisSpeed)
    {
        for(int i = 0; i < Walls.Length; i++) {
            Walls[i].SetSpeed(plusThisSpeed);
        }
    }
    
    public void StartWallScrolling()
    {
        for(int i = 0; i < Walls.Length; i++) {
            Walls[i].StartScrolling();
        }
    }
    
    public void StopWallScrolling()
    {
        for(int i = 0; i < Walls.Length; i++) {
            Walls[i].StopScrolling();
        }
    }
    
    /// <summary>
    /// Called for the next button on the win screen and for skip on the lose screen; which one is
    /// told apart by isLostQuaronexAnimPlay.
    /// </summary>
    void QuaronexNextButtonPress()
    {
        // The win clip never sets isLostQuaronexAnimPlay, so it logs next. The lose clip logs
        // skip. Both paths then show the install clip.
        if (isLostQuaronexAnimPlay) {
            GameEvents.LogEvent("InteractiveAd_Played_Skip");
        }
        else { // won animation
            GameEvents.LogEvent("InteractiveAd_Played_Next");
        }
        m_InstallAnimation.SetActive(true);
    }
    
    void QuaronexCloseButtonPress()
    {
        GameEvents.LogEvent("InteractiveAd_InstallClose_Tapped");
        Close();
    }
    
    void QuaronexRetryButtonPress()
    {
        GameEvents.LogEvent("InteractiveAd_Played_Retry");
        // Setting the hide flag makes the next lose clip drop its skip and retry buttons. Update
        // then moves to the install clip after 3 s on its last frame.
        isLostQuaronexAnimPlay = false;
        Settings.isHideSkipButtonOnLostAni = true;
        TryAgainButtonTapped();
    }
    
    void QuaronexInstallButtonPress()
    {
        Close();
    }
    
    void TryAgainButtonTapped()
    {
        // Restores the game part: walls scroll down at default speed, the ninja resets, and
        // StartGame re-arms spawning. ShouldUpdate is not reset here.
        CloseButton.SetActive(true);
        
        StatLabelsGroup.SetActive(true);
        
        ChangeWallScrollDirection(WallScript.Direction.DOWN);        
        ChangeWallSpeed(Constants.DEFAULT_GAME_SPEED);
        
        shouldIncrementDistance = true;
        canInvokeSpawnEnemy = true;
        
        StartWallScrolling();
        
        Ninja.Reset();
        
        StartGame();
        
        Messenger.Broadcast<float>("CHANGE_GAME_SPEED", Constants.DEFAULT_GAME_SPEED);
    }
}

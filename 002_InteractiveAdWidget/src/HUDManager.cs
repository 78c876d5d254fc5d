/*
 * Drives the in-race heads-up display: the start count-down, the race timer, the power-up button,
 * the pause menu, challenge notices, loading text and the short-lived console line. Awake records
 * the instance and subscribes to Messenger events, and Start wires the NGUI buttons and, in single
 * player, either shows the power intro popup or starts the count-down coroutine. Update waits
 * until the count-down interval has passed and then calls StartGame. StartGame re-enters itself
 * through the counter sprite's tween-finished callback until "Go" broadcasts the race start and
 * turns on per-frame timer updates. Pause, resume and home change Time.timeScale and the game
 * state, and log analytics events.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    #region public members
    /// <summary>
    /// Set in Awake to the latest instance, so only one HUD is expected per scene; other code
    /// reaches the HUD through it.
    /// </summary>
    public static HUDManager Instance;
    public UILabel m_TimerUi;
    public UILabel m_PlayerRank;
    public PopUp m_PopUpWindow;
    private Camera m_GUICamera;                 //HUD camera, Use it only to convert coordinates
    [HideInInspector]
    public int m_iDistanceTravelled;                          //distance player has travelled in game for HUD display
    [HideInInspector]
    public int m_iTimeTaken;
    public GameObject m_Player;                         //player,cached here mainly for powerup checks
    public GameObject m_CounterSprite;                  //3,2,1,go count down sprite
    public UILabel m_WaitingText;
    public GameObject m_PauseMenu;					    //pause menu gameobject    
    public List<UIChallengeItem> m_ChallengesList;         //Challenge items on pause menu
    public GameObject m_PauseButton;                    //pause button
    public GameObject m_HomeButton;                     //home button
    public GameObject m_ReplayButton;                   //replay button
    public GameObject m_ResumeButton;                   //resume button
    public GameObject m_PowerFrame;                     //power frame
    public GameObject m_SpeedPower;                     //Speed
    public GameObject m_EggPower;                       //Egg
    public GameObject m_ShieldPower;                    //Shield
    public GameObject m_PortalPower;                    //PortalGun
    public GameObject m_IcePower;                       //TimeFreeze
    public GameObject m_TrapPower;                      //Trap
    public GameObject m_LoadingText;                    //loading text
    public UIPlayTween m_JumpButton;                    //Jump button
    public EnergyBarScript m_energyBar;					//energy bar in pause menu
    public UILabel m_ConsoleWindow;                     //console window on top
    public ChallengeNotificationScript m_ChallengeNotifier;
    #endregion

    #region private members
    /// <summary>
    /// Set to Time.time in OnEnable, not when the count-down is armed, so Update measures
    /// m_fStartGameInterval from the moment the HUD was enabled.
    /// </summary>
    private float m_fStartTime;                         //time since the game HUD started
    private int m_iRestSeconds;                         //real number of seconds                        
    private int m_iRoundedRestSeconds;                  //rounded number of seconds
    private int m_iDisplaySeconds;						//seconds to update on timer ui            
    private int m_iDisplayMinutes;						//minutes to update on the timer
    private bool m_bStartCountDown;
    private int countDownSeconds;
    /// <summary>
    /// Read or written by nothing in this class; pausing sets Time.timeScale to 0 and resuming
    /// restores GameManager.m_fDefaultTimeScale, not this field.
    /// </summary>
    public float m_fPreviousTimeScale;
    /// <summary>
    /// Seconds after OnEnable before Update may start the numeric count-down. If it is 3 and
    /// StartGameCounter waits 2 seconds, the first StartGame runs about 3 seconds after enable. If
    /// it is 1, it runs as soon as the flag is set.
    /// </summary>
    public float m_fStartGameInterval;
    /// <summary>
    /// Armed by StartCountDown and cleared by Update on the frame it calls StartGame, so the first
    /// StartGame runs only once per arming.
    /// </summary>
    private bool m_bCountDownStarted;
    /// <summary>
    /// Counter step for StartGame: 2 and 1 show digits, 0 shows "Go" and starts the race. OnEnable
    /// resets it to 2, and after "Go" it drops to -1, which hits the empty default case.
    /// </summary>
    private int m_iCount;
    /// <summary>
    /// Turned on by the "Go" step and off by StopGameTimer. While true, Update rewrites the timer
    /// label every frame, and ShowNotification shows challenge popups only while it is true.
    /// </summary>
    private bool m_bUpdateTimer;
    private string m_sCurrentTimeString = "00:00";
    public GameObject m_GameUI;
    public AudioClip m_CountDownBeep,m_GunShot;
    /// <summary>
    /// Seconds a console message stays visible; Update blanks the label once Time.time passes
    /// m_fConsoleSaveTime by more than this.
    /// </summary>
    public float m_fConsoleWindowDisplayTime;
    private float m_fConsoleSaveTime;
    private int m_iLoadingCount;
    /// <summary>
    /// Remembered by PowerChanged so that PowerAnimationDone, which takes no argument, knows which
    /// widget to switch to its button sprite.
    /// </summary>
    private PowerUpType m_CurrentPowerType;
    /// <summary>
    /// Set only by ShowPowerIntro, shortening the StartGameCounter wait from 2 seconds to 0.5 after
    /// the intro popup has already delayed the player.
    /// </summary>
    private bool m_bDontWaitOnStart;
    #endregion

    #region Tutorial
    public GameObject m_JumpTutorial;
    public GameObject m_PowerTutorial;
    #endregion

    #region delegates

    void Awake()
    {
        Instance = this;
        // These subscriptions are made in Awake, before Start runs, so events broadcast during
        // scene setup still reach the HUD.
        Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
        Messenger.AddListener<string>("UpdateConsoleWindow", UpdateConsoleWindow);
        Messenger.AddListener<ChallengeInfo>("ChallengeCompleted", ShowNotification);
        // Looks up the camera that renders the HUD layer; the layer named "HUD" must exist for the
        // lookup to find it.
        m_GUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("HUD"));
    }

   void Start()
   {
       // Starting the console timer now means any text already in the label is cleared after
       // m_fConsoleWindowDisplayTime.
       m_fConsoleSaveTime = Time.time;
       //Wire up the HUD buttons
       UIEventListener.Get(m_HomeButton).onClick += HomeButtonClicked;
       UIEventListener.Get(m_ReplayButton).onClick += ReplayButtonClicked;
       UIEventListener.Get(m_ResumeButton).onClick += ResumeButtonClicked;
       UIEventListener.Get(m_PauseButton).onClick += PauseButtonClicked;

       // The pause button stays hidden until the "Go" step of StartGame, so the game cannot be
       // paused during the count-down.
       m_PauseButton.SetActive(false);

       // The popup reports back by method name on this object, so a cancel tap calls OnPopupCancel
       // here; PauseButtonClicked sets the OK method name per use.
       m_PopUpWindow.m_ListenerObject = this.gameObject;
       m_PopUpWindow.m_sCancelFunctionName = "OnPopupCancel";
       m_ChallengeNotifier.gameObject.SetActive(false);

       // Outside single player, Start starts no count-down; the public StartCountDown sets the
       // flag that Update waits on.
       if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
       {
           var tutorialPlayed = LocalStorage.Instance.GetBool("is_tutorial_race_played");
           // The power intro is shown once per zone, and only after the tutorial race has been
           // played. The zone flag is set before showing it so it won't show again on a replay,
           // and the count-down is left to PowerIntroOnClose.
           if (tutorialPlayed && !GameManager.Instance.m_CurrentLevel.Zone.PowerIntroShown)
           {
               GameManager.Instance.m_CurrentLevel.Zone.PowerIntroShown = true;
               ShowPowerIntro();
           }
           else
           {
               StartCoroutine("StartGameCounter");
               ShowTutorial();
           }
       }
   }

   /// <summary>
   /// Losing focus to the OS behaves like a pause tap, so single player freezes during GamePlay and
   /// multiplayer shows the exit popup. Regaining focus does nothing here.
   /// </summary>
   void OnApplicationPause(bool pause)
   {
       if (pause)
           PauseButtonClicked(this.gameObject);
   }
    private void DisableTutorial()
   {
        // Cancelling the pending timed call lets this run early without running a second time when
        // the 10-second Invoke from ShowTutorial fires.
        CancelInvoke("DisableTutorial");
        m_JumpTutorial.SetActive(false);
        m_PowerTutorial.SetActive(false);
   }
   /// <summary>
   /// Delays arming the count-down: 2 seconds normally, or 0.5 seconds after the power intro. It
   /// only sets the flag; Update still waits for m_fStartGameInterval.
   /// </summary>
   IEnumerator StartGameCounter()
   {
       if(!m_bDontWaitOnStart)
         yield return new WaitForSeconds(2);
       else
           yield return new WaitForSeconds(0.5f);
        StartCountDown();
   }

   void OnEnable()
   {
       // Reset here so re-enabling the HUD restarts the count-down at 2.
       m_iCount = 2;
       m_fStartTime = Time.time;
       // This subscription is added on every enable; the float overload only reveals the loading
       // text.
       Messenger.AddListener<float>("Loading", Loading);
   }

   void PlayerSpawnComplete(GameObject player)
   {
       m_Player = player;
   }
   
   /// <summary>
   /// Shows the widget for a newly gained power. It turns the widget on, sets its intro sprite,
   /// resizes it to the sprite and plays its position tween forward. PowerUpType.None hides
   /// whichever widgets are active, stops their pulsing scale tween and rewinds their position
   /// tween so the next pickup animates in from the start.
   /// </summary>
   public void PowerChanged(PowerUpType type)
   {
       m_CurrentPowerType = type;
       if (PowerUpType.SuperRun == type)
       {
           m_SpeedPower.SetActive(true);
           m_SpeedPower.GetComponent<UISprite>().spriteName = "Speed";
           m_SpeedPower.GetComponent<UISprite>().MakePixelPerfect();
           m_SpeedPower.GetComponent<TweenPosition>().Play(true);
       }
       else if (PowerUpType.Egg == type)
       {
           m_EggPower.SetActive(true);
           m_EggPower.GetComponent<UISprite>().spriteName = "Egg";
           m_EggPower.GetComponent<UISprite>().MakePixelPerfect();
           m_EggPower.GetComponent<TweenPosition>().Play(true);
       }
       else if (PowerUpType.PortalGun == type)
       {
           m_PortalPower.SetActive(true);
           m_PortalPower.GetComponent<UISprite>().spriteName = "Portal";
           m_PortalPower.GetComponent<UISprite>().MakePixelPerfect();
           m_PortalPower.GetComponent<TweenPosition>().Play(true);
       }
       else if (PowerUpType.Shield == type)
       {
           m_ShieldPower.SetActive(true);
           m_ShieldPower.GetComponent<UISprite>().spriteName = "Shield";
           m_ShieldPower.GetComponent<UISprite>().MakePixelPerfect();
           m_ShieldPower.GetComponent<TweenPosition>().Play(true);
       }
       else if (PowerUpType.TimeFreeze == type)
       {
           m_IcePower.SetActive(true);
           m_IcePower.GetComponent<UISprite>().spriteName = "Time";
           m_IcePower.GetComponent<UISprite>().MakePixelPerfect();
           m_IcePower.GetComponent<TweenPosition>().Play(true);
       }
       else if (PowerUpType.Trap == type)
       {
           m_TrapPower.SetActive(true);
           m_TrapPower.GetComponent<UISprite>().spriteName = "Punch";
           m_TrapPower.GetComponent<UISprite>().MakePixelPerfect();
           m_TrapPower.GetComponent<TweenPosition>().Play(true);
       }
       else if (PowerUpType.None == type)
       {
           if (m_SpeedPower.activeInHierarchy)
           {
               m_SpeedPower.SetActive(false);
               m_SpeedPower.GetComponent<TweenScale>().enabled = false;
               m_SpeedPower.GetComponent<TweenPosition>().ResetToBeginning();
           }
           if (m_EggPower.activeInHierarchy)
           {
               m_EggPower.SetActive(false);
               m_EggPower.GetComponent<TweenScale>().enabled = false;
               m_EggPower.GetComponent<TweenPosition>().ResetToBeginning();
           }
           if (m_PortalPower.activeInHierarchy)
           {
               m_PortalPower.SetActive(false);
               m_PortalPower.GetComponent<TweenScale>().enabled = false;
               m_PortalPower.GetComponent<TweenPosition>().ResetToBeginning();
           }
           if (m_ShieldPower.activeInHierarchy)
           {
               m_ShieldPower.SetActive(false);
               m_ShieldPower.GetComponent<TweenScale>().enabled = false;
               m_ShieldPower.GetComponent<TweenPosition>().ResetToBeginning();
           }
           if (m_IcePower.activeInHierarchy)
           {
               m_IcePower.SetActive(false);
               m_IcePower.GetComponent<TweenScale>().enabled = false;
               m_IcePower.GetComponent<TweenPosition>().ResetToBeginning();
           }
           if (m_TrapPower.activeInHierarchy)
           {
               m_TrapPower.SetActive(false);
               m_TrapPower.GetComponent<TweenScale>().enabled = false;
               m_TrapPower.GetComponent<TweenPosition>().ResetToBeginning();
           }
       }
       // The frame's alpha tween runs forward when the power is cleared and backward when one is
       // gained, so the frame fades in the opposite direction to the power widget.
       if (type == PowerUpType.None)
       {
           m_PowerFrame.GetComponent<TweenAlpha>().Play(true);
       }
       else
       {
           m_PowerFrame.GetComponent<TweenAlpha>().Play(false);
       }
   }

   /// <summary>
   /// Switches the widget for m_CurrentPowerType to its tappable "_Button" sprite and starts its
   /// scale tween. It must follow PowerChanged for the same type; with None it changes nothing.
   /// </summary>
   void PowerAnimationDone()
   {
       if (PowerUpType.SuperRun == m_CurrentPowerType)
       {
           m_SpeedPower.GetComponent<UISprite>().spriteName = "Speed_Button";
           m_SpeedPower.GetComponent<UISprite>().MakePixelPerfect();
           m_SpeedPower.GetComponent<TweenScale>().enabled = true;
       }
       else if (PowerUpType.Egg == m_CurrentPowerType)
       {
           m_EggPower.GetComponent<UISprite>().spriteName = "Egg_Button";
           m_EggPower.GetComponent<UISprite>().MakePixelPerfect();
           m_EggPower.GetComponent<TweenScale>().enabled = true;
       }
       else if (PowerUpType.PortalGun == m_CurrentPowerType)
       {
           m_PortalPower.GetComponent<UISprite>().spriteName = "Portal_Button";
           m_PortalPower.GetComponent<UISprite>().MakePixelPerfect();
           m_PortalPower.GetComponent<TweenScale>().enabled = true;
       }
       else if (PowerUpType.Shield == m_CurrentPowerType)
       {
           m_ShieldPower.GetComponent<UISprite>().spriteName = "Shield_Button";
           m_ShieldPower.GetComponent<UISprite>().MakePixelPerfect();
           m_ShieldPower.GetComponent<TweenScale>().enabled = true;
       }
       else if (PowerUpType.TimeFreeze == m_CurrentPowerType)
       {
           m_IcePower.GetComponent<UISprite>().spriteName = "Time_Button";
           m_IcePower.GetComponent<UISprite>().MakePixelPerfect();
           m_IcePower.GetComponent<TweenScale>().enabled = true;
       }
       else if (PowerUpType.Trap == m_CurrentPowerType)
       {
           m_TrapPower.GetComponent<UISprite>().spriteName = "Punch_Button";
           m_TrapPower.GetComponent<UISprite>().MakePixelPerfect();
           m_TrapPower.GetComponent<TweenScale>().enabled = true;
       }
   }
   void Update()
   {
       if (m_bCountDownStarted)
       {
           // Runs once per arming. In multiplayer the minimap is filled just before the first
           // count-down step.
           if (Time.time - m_fStartTime > m_fStartGameInterval)
           {
               m_bCountDownStarted = false;
               if (GameManager.Instance.m_GameMode == GameMode.Multiplayer)
               {
                   Minimap.instance.PopulateMinimap(this.gameObject);
               }
               StartGame();
           }
       }
       // This keeps resetting the label to a single space on every frame after the display time,
       // until UpdateConsoleWindow stores a new save time.
       if (Time.time - m_fConsoleSaveTime > m_fConsoleWindowDisplayTime)
       {
           m_ConsoleWindow.text = " ";
       }

       if (m_bUpdateTimer)
       {
           // The label is copied from GameTimer every frame rather than counted here, so GameTimer
           // owns the race time.
           m_TimerUi.text = GameTimer.instance.GetCurrentTimeString();
       }
   }

   /// <summary>
   /// One step of the 2, 1, Go count-down. Update calls it first, and after that the counter
   /// sprite's TweenScale calls it by name through eventReceiver and callWhenFinished when each
   /// scale animation ends. Trace: m_iCount 2 shows "2" and decrements, the tween finishes and
   /// shows "1", then "Go" clears the callback so the chain stops.
   /// </summary>
   public void StartGame()
   {
       m_CounterSprite.SetActive(true);
       UISprite counterSprite = m_CounterSprite.GetComponent<UISprite>();
       TweenScale counterSpriteTweenScale = m_CounterSprite.GetComponent<TweenScale>();
       counterSpriteTweenScale.eventReceiver = this.gameObject;
       // Rewinding before setting the sprite makes every step replay the full scale animation
       // rather than continuing from where the last one ended.
       counterSpriteTweenScale.ResetToBeginning();
       switch (this.m_iCount)
       {
           case 2:
               counterSprite.spriteName = this.m_iCount.ToString();
               counterSpriteTweenScale.callWhenFinished = "StartGame";
               CameraControl.instance.PlaySoundEffect(m_CountDownBeep);
               break;
           case 1:
               counterSprite.spriteName = this.m_iCount.ToString();
               counterSpriteTweenScale.callWhenFinished = "StartGame";
               CameraControl.instance.PlaySoundEffect(m_CountDownBeep);
               break;
           case 0:
               counterSprite.spriteName = "Go";
               counterSpriteTweenScale.callWhenFinished = string.Empty;
               m_PauseButton.SetActive(true);
               CameraControl.instance.PlaySoundEffect(m_GunShot);
               // Race start and timer start are announced together with this HUD as sender, and
               // the race music follows half a second later through StartGameRaceMusic.
               Messenger.Broadcast<GameObject>("StartRace", this.gameObject);
               Messenger.Broadcast<GameObject>("StartTimer", this.gameObject);
               Invoke("StartGameRaceMusic", 0.5f);
               m_bUpdateTimer = true;
               // Clears any pending timed StartGame call; the tween chain itself was already
               // stopped by the empty callback above.
               CancelInvoke("StartGame");
               break;
           default:
               break;
       }
        counterSprite.MakePixelPerfect();
        // The tween's start scale is taken from the sprite after MakePixelPerfect, so each digit
        // scales from its own native size.
        counterSpriteTweenScale.from = new Vector3(counterSprite.transform.localScale.x, counterSprite.transform.localScale.y, counterSprite.transform.localScale.z);
        counterSpriteTweenScale.Play(true);
        m_iCount--;

   }

   private void StartGameRaceMusic()
   {
       CameraControl.instance.StartGameRaceMusic();
   }

   void UpdateCount()
   {
       m_CounterSprite.SetActive(false);
   }
    
   /// <summary>
   /// Single player only: restores time scale, hides the pause menu, switches to the menu state and
   /// pops to zone selection, or to the main menu if the tutorial race was never played. Recording
   /// is stopped in every mode, even though only single player leaves.
   /// </summary>
   private void HomeButtonClicked(GameObject go)
   {
       Everyplay.StopRecording();
       if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
       {
           GameManager.Instance.m_LobbyPlayers.Clear();
           Time.timeScale = GameManager.m_fDefaultTimeScale;
           //hide pause menu
           m_PauseMenu.SetActive(false);
           
           // move to zone selection screen
           GameManager.Instance.ChangeGameState(GameState.Menu);
           var tutorialPlayed = LocalStorage.Instance.GetBool("is_tutorial_race_played");
           if (tutorialPlayed)
           {
               SceneManager.PopSceneTo("ZoneSelectionScene", true);
           }
           else
           {
               SceneManager.PopSceneTo("MainMenu", true);
           }
           LevelInfo level = GameManager.Instance.m_CurrentLevel;

           // The analytics event needs at least three challenges because it reads indexes 0 to 2.
           // "Pos" falls back to "0" when there is no in-game human player.
           if (level.Challenges != null && level.Challenges.Count >= 3)
           {
               string eventAction = "Race-Pause-Home-Tap";
               Dictionary<string, string> eventValue = new Dictionary<string, string>();
               eventValue.Add("Pos", null != GameManager.Instance.m_IngameHumanPlayer?GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString():"0");
               eventValue.Add("CL", level.LevelNumber.ToString());
               eventValue.Add("x1", (level.Challenges[0].IsCompleted == true) ? "YES" : "NO");
               eventValue.Add("x2", (level.Challenges[1].IsCompleted == true) ? "YES" : "NO");
               eventValue.Add("x3", (level.Challenges[2].IsCompleted == true) ? "YES" : "NO");
               GameEvents.LogEvent(eventAction, eventValue);
           }
       }
   }

    /// <summary>
    /// In single player the three pause-menu colliders are turned off so no further button taps
    /// register while the energy drop animation plays. Nothing else in this method restarts the
    /// race.
    /// </summary>
    private void ReplayButtonClicked(GameObject go)
    {
        // start a new game session
        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            m_ReplayButton.GetComponent<BoxCollider>().enabled = false;
            m_HomeButton.GetComponent<BoxCollider>().enabled = false;
            m_ResumeButton.GetComponent<BoxCollider>().enabled = false;

            m_energyBar.ShowEnergyDropAnimation();
        }

        LevelInfo level = GameManager.Instance.m_CurrentLevel;

        // Logs only when the level has more than three challenges, still reporting just the first
        // three.
        if (level.Challenges != null && level.Challenges.Count > 3)
        {
            string eventAction = "Race-Pause-Replay-Tap";
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("Pos", null != GameManager.Instance.m_IngameHumanPlayer?GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString():"0");
            eventValue.Add("CL", level.LevelNumber.ToString());
            eventValue.Add("x1", (level.Challenges[0].IsCompleted == true) ? "YES" : "NO");
            eventValue.Add("x2", (level.Challenges[1].IsCompleted == true) ? "YES" : "NO");
            eventValue.Add("x3", (level.Challenges[2].IsCompleted == true) ? "YES" : "NO");
            GameEvents.LogEvent(eventAction, eventValue);
        }
    }

    /// <summary>
    /// Undoes PauseButtonClicked: restores the default time scale, hides the menu, calls Play on
    /// every AudioSource and tells GameManager to resume. Everyplay recording is resumed first.
    /// </summary>
    void ResumeButtonClicked(GameObject go)
    {
        Everyplay.ResumeRecording();
        Time.timeScale = GameManager.m_fDefaultTimeScale;
        m_PauseMenu.SetActive(false);
        //turn on the sounds
        PauseAllSounds(false);

        //resume
        GameManager.Instance.ResumeGame();

        LevelInfo level = GameManager.Instance.m_CurrentLevel;

        // Same logging rule as the replay tap: more than three challenges are needed, and the
        // first three are reported.
        if (level.Challenges != null && level.Challenges.Count > 3)
        {
            string eventAction = "Race-Pause-Resume-Tap";
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add("Pos", null != GameManager.Instance.m_IngameHumanPlayer ? GameManager.Instance.m_IngameHumanPlayer.m_iPlayerCurrentRank.ToString() : "0");
            eventValue.Add("CL", level.LevelNumber.ToString());
            eventValue.Add("x1", (level.Challenges[0].IsCompleted == true) ? "YES" : "NO");
            eventValue.Add("x2", (level.Challenges[1].IsCompleted == true) ? "YES" : "NO");
            eventValue.Add("x3", (level.Challenges[2].IsCompleted == true) ? "YES" : "NO");
            GameEvents.LogEvent(eventAction, eventValue);
        }
    }

    /// <summary>
    /// Starts a fresh run of the current level with a new stats dictionary and session Guid, and
    /// spends one energy point. If energy was full (for example 5 of 5), the refill clock starts
    /// now and energy drops to 4.
    /// </summary>
    void RestartRace()
    {
        Time.timeScale = GameManager.m_fDefaultTimeScale;
        GameManager.Instance.m_GameStats = null;
        GameManager.Instance.m_SessionId = System.Guid.Empty;
        GameManager.Instance.m_GameStats = new Dictionary<string, GameStats>();
        GameManager.Instance.m_SessionId = System.Guid.NewGuid();

        // decrement the energy points here
        if (PlayerProfile.CurrentEnergyPoints == PlayerProfile.MaxEnergyPoints)
        {
            PlayerProfile.LastEnergyRefillTime = System.DateTime.Now;
        }
        PlayerProfile.CurrentEnergyPoints--;
        PlayerProfile.LastPlayedTime = System.DateTime.Now;

        //change the state to GamePlay
        GameManager.Instance.ChangeGameState(GameState.GamePlay);
        GameManager.Instance.ChangeLevel(GameManager.Instance.m_CurrentGamePlayLevelNumber);
        Everyplay.StopRecording();
    }

    void PauseAllSounds(bool pause)
    {
        // Collects every AudioSource in the scene, including music and effects, and pauses or
        // plays each one with no check of its current state.
        AudioSource[] audioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        foreach (AudioSource audio in audioSources)
        {
            if (pause)
            {
                audio.Pause();
            }
            else
            {
                audio.Play();
            }
        }
    }

    /// <summary>
    /// In single player it acts only while in GamePlay: it freezes time, pauses recording and the
    /// game, refreshes the energy bar and opens the pause menu. Multiplayer never freezes time; it
    /// asks for confirmation and routes OK to OnExitRaceConfirm. "Race-Pause-Tap" is logged in
    /// every case.
    /// </summary>
    public void PauseButtonClicked(GameObject go)
    {
        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            if (GameManager.Instance.m_GameState == GameState.GamePlay)
            {
                Everyplay.PauseRecording();
                //Pause Everything
                Time.timeScale = 0f;
                GameManager.Instance.PauseGame();
                m_energyBar.Refresh();

                // With no energy left, replay cannot be tapped and is drawn at half opacity. The
                // else branch restores it, because the menu can be opened more than once.
                if (PlayerProfile.CurrentEnergyPoints <= 0)
                {
                    m_ReplayButton.GetComponent<BoxCollider>().enabled = false;
                    m_ReplayButton.GetComponent<UIPanel>().alpha = 0.5f;
                }
                else
                {
                    m_ReplayButton.GetComponent<BoxCollider>().enabled = true;
                    m_ReplayButton.GetComponent<UIPanel>().alpha = 1f;
                }

                //show pause menu
                PopulateChallengesForLevel(GameManager.Instance.m_CurrentLevel);
                m_PauseMenu.SetActive(true);
                //Pause Sounds
                PauseAllSounds(true);
            }
        }
        else
        {
            m_PopUpWindow.m_sOkFunctionName = "OnExitRaceConfirm";
            m_PopUpWindow.Show("Are you sure you want to exit the game?", PopUpType.StandardPopup, null);
        }
        GameEvents.LogEvent("Race-Pause-Tap");
    }

    /// <summary>
    /// Fills the pause menu's challenge rows in order. Every row is first blanked and hidden, then
    /// the level's challenges take the rows one by one with a tick or quest icon. Challenges beyond
    /// the number of rows are not shown, and a null row is skipped without advancing the row count.
    /// A null level or row list leaves the rows untouched.
    /// </summary>
    public void PopulateChallengesForLevel(LevelInfo levelInfo)
    {
        if (levelInfo != null && m_ChallengesList != null)
        {
            foreach (var challengeItem in m_ChallengesList)
            {
                if (null != challengeItem)
                {
                    challengeItem.m_ChallengeText.text = string.Empty;
                    challengeItem.gameObject.active = false;
                }
            }
            var count = 0;
            if (levelInfo.Challenges != null && 0 < m_ChallengesList.Count)
            {
                foreach (var challenge in levelInfo.Challenges)
                {
                    if (count < m_ChallengesList.Count)
                    {
                        var challengeItem = m_ChallengesList[count];
                        if (null != challengeItem)
                        {
                            challengeItem.m_ChallengeText.text = challenge.Description;
                            challengeItem.m_TickMark.spriteName = (true == challenge.IsCompleted) ? "popup_correct" : "popup_quest";
                            challengeItem.gameObject.active = true;
                            count++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the jump button tween, then plays it back after 0.2 seconds.
    /// </summary>
    public void JumpButtonClicked()
    {
        m_JumpButton.Play(true);
        Invoke("JumpButtonReverse", 0.2f);
    }

    void JumpButtonReverse()
    {
        m_JumpButton.Play(false);
    }

    /// <summary>
    /// Re-enables the pause button's collider and destroys the counter sprite. After this,
    /// StartGame can no longer run, because it reads m_CounterSprite.
    /// </summary>
    void DestroyTapToStart(GameObject go)
    {
        if (m_PauseButton != null)
        {
            m_PauseButton.collider.enabled = true;
        }
        Destroy(m_CounterSprite);

        m_bStartCountDown = true;
    }

    /// <summary>
    /// Only sets m_bStartCountDown; the count-down that Update checks is started by StartCountDown.
    /// </summary>
    public void StartTimer()
    {	
        m_bStartCountDown = true;
    }

    /// <summary>
    /// Freezes the displayed time: per-frame updates stop, GameTimer records the player's time, and
    /// the label shows that recorded time.
    /// </summary>
    public void StopGameTimer()
    {
        m_bUpdateTimer = false;
        GameTimer.instance.TakePlayeTimeSnapShot();
        m_TimerUi.text = GameTimer.instance.GetPlayerTimeString();
    }

    public void DisablePauseButton()
    {
        // Only the collider is turned off, so the pause button stays visible but ignores taps.
        m_PauseButton.collider.enabled = false;
    }

    	
	/// <summary>
	/// Shows ranks 1 to 4 as ordinals; any other value leaves rankValue empty and clears the label.
	/// </summary>
	public void UpdatePlayerRank(int playerRank)
	{
        string rankValue = string.Empty;
        switch (playerRank)
		{
		case 1:
            rankValue = "1st";
			break;
		case 2:
            rankValue = "2nd";
			break;
		case 3:
            rankValue = "3rd";
			break;
		case 4:
            rankValue = "4th";
			break;
		}
        m_PlayerRank.text = rankValue;
    }

    /// <summary>
    /// Handler for the "Loading" message; the progress value is ignored, and it only makes the
    /// loading text visible. A null m_LoadingText makes it a no-op.
    /// </summary>
    void Loading(float progress)
   {
       if (m_LoadingText == null)
           return;
       if (!m_LoadingText.gameObject.activeInHierarchy)
       {
           m_LoadingText.gameObject.SetActive(true);
       }
   }
    	
	public void ActivatePodiumUI()
	{
        m_GameUI.SetActive(false);
    }

   /// <summary>
   /// Shows a message and restarts the display timer that Update uses to blank it.
   /// </summary>
   public void UpdateConsoleWindow(string messege)
   {
       m_ConsoleWindow.text = messege;
       m_fConsoleSaveTime = Time.time;
   }

   void ShowNotification(ChallengeInfo challengeInfo)
   {
       // Notices appear only in single player and only after "Go" while the timer is running, so
       // challenges completed during the count-down or after StopGameTimer show nothing.
       if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer && m_bUpdateTimer)
       {
           m_ChallengeNotifier.gameObject.SetActive(true);
           m_ChallengeNotifier.ShowChallenge(challengeInfo);
       }
   }

   public void StartCountDown()
   {
       m_bCountDownStarted = true;
   }

    /// <summary>
    /// Matches the popup's message text exactly; both known messages leave multiplayer for the game
    /// creation scene, and any other text only restores a zero time scale.
    /// </summary>
    void OnOkClicked(string message)
   {
       if (Time.timeScale == 0)
           Time.timeScale = 1;
       switch (message)
       {
           case "Disconnected from Server!":
               GameManager.Instance.ChangeGameState(GameState.Menu);
               SceneManager.PopSceneTo("MultiplayerGameCreation", true);
               break;
           case "Are you sure you want to exit the game?":
               GameManager.Instance.ChangeGameState(GameState.Menu);
               SceneManager.PopSceneTo("MultiplayerGameCreation", true);
               break;

           default:
               break;
       }
   }

   /// <summary>
   /// Restoring the time scale first ensures the menu scene does not load frozen if a pause left it
   /// at 0.
   /// </summary>
   void OnDisconnectedFromServerTap()
   {
       if (Time.timeScale == 0)
           Time.timeScale = 1;
       GameManager.Instance.ChangeGameState(GameState.Menu);
       SceneManager.PopSceneTo("MultiplayerGameCreation", true);
   }

   void OnExitRaceConfirm()
   {
       if (Time.timeScale == 0)
           Time.timeScale = 1;
       GameManager.Instance.ChangeGameState(GameState.Menu);
       SceneManager.PopSceneTo("MultiplayerGameCreation", true);
   }

   /// <summary>
   /// Registered in Start as the popup's cancel callback, so dismissing any popup simply closes it.
   /// </summary>
   void OnPopupCancel()
   {
       m_PopUpWindow.Close();
   }

    /// <summary>
    /// Shows the waiting text's parent and animates its dots every half second until StopLoading
    /// cancels the repeat.
    /// </summary>
    public void StartLoading()
   {
        m_WaitingText.transform.parent.gameObject.SetActive(true);
        InvokeRepeating("Loading", 0.5f, 0.5f);
    }

    public void StopLoading()
    {
        m_WaitingText.transform.parent.gameObject.SetActive(false);
        CancelInvoke("Loading");
    }

    /// <summary>
    /// Cycles the trailing dots on each call. The counter wraps with % 4, so a count of 3 becomes 4
    /// % 4 = 0 and the text goes back to no dots.
    /// </summary>
    void Loading()
   {
       m_iLoadingCount++;
       m_iLoadingCount = m_iLoadingCount % 4;
        if (m_iLoadingCount == 0)
        {
            m_WaitingText.text = "Waiting for other players";
        }
        if (m_iLoadingCount == 1)
        {
            m_WaitingText.text = "Waiting for other players.";
        }
        if (m_iLoadingCount == 2)
        {
            m_WaitingText.text = "Waiting for other players..";
        }
        if (m_iLoadingCount == 3)
        {
            m_WaitingText.text = "Waiting for other players...";
        }
   }

    #region PowerIntroAndTutorial
   /// <summary>
   /// Loads the intro popup prefab, puts it beside the HUD under the same parent with panel depth
   /// 15 and a fixed local offset, and points its target back at this object. The short start delay
   /// is set here because PowerIntroOnClose will start the counter after the popup closes.
   /// </summary>
   void ShowPowerIntro()
   {
       #region Load/Instantiate Power Intro Popup Prefab and add it to scene
       var prefab = (GameObject)Resources.Load("Prefabs/PowerIntroPopup");
       var newObject = (GameObject)Instantiate(prefab, Vector3.one, Quaternion.identity);
       // Instantiate used Vector3.one as its position, so the local position and scale are set
       // again after parenting to place it within the HUD.
       newObject.transform.parent = gameObject.transform.parent;
       newObject.transform.localPosition = new Vector3(0, 0, -154);
       newObject.GetComponent<UIPanel>().depth = 15;
       newObject.transform.localScale = Vector3.one;
       newObject.GetComponent<PowerIntroPopup>().m_Target = gameObject;
       #endregion
       newObject.GetComponent<PowerIntroPopup>().ShowPowerIntro(GameManager.Instance.m_CurrentLevel.Zone);

       m_bDontWaitOnStart = true;
   }

    /// <summary>
    /// Resumes the start sequence that Start skipped when it showed the power intro;
    /// m_bDontWaitOnStart is already set, so the wait is 0.5 seconds.
    /// </summary>
    void PowerIntroOnClose()
    { 
        StartCoroutine("StartGameCounter");
        ShowTutorial();
    }

    void ShowTutorial()
    {
        // Jump and power hints appear only on level 1 in single player and hide themselves after
        // 10 seconds through DisableTutorial.
        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer && GameManager.Instance.m_CurrentLevel.LevelNumber == 1)
        {
            Invoke("DisableTutorial", 10.0f);
            m_JumpTutorial.SetActive(true);
            m_PowerTutorial.SetActive(true);
        }
    }
    #endregion
    #endregion

}

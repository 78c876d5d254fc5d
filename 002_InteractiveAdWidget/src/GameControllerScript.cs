/*
 * Runs one dragon race from setup to the reward screen, as a static singleton that other scripts
 * reach through instance. Start reads the saved dragon choice, spawns the player and three hidden
 * opponents, and registers them with the race position manager. StartCountDown reveals the
 * opponents and, a second later, runs a timed countdown that ends by setting hasRaceStarted. The
 * finish line reports each arrival to IncrementPlayersAtFinish, which hands out places in arrival
 * order and, after the fourth arrival, schedules the finish flags. ShowFireworks then awards coins
 * by place and chains delayed Invoke calls through the treasure chest steps to ShowFinalScreen,
 * which saves the place.
 */
using System.Collections;
using System.Collections.Generic;
using DragonVale.Constants;
using UnityEngine;

public class GameControllerScript : MonoBehaviour
{
    /// <summary>
    /// Set only in Start, so callers that read it before this component's Start has run get null.
    /// </summary>
    public static GameControllerScript instance;
    public bool hasGameStarted;
    public GameObject RacePositionManager;
    public GameObject FinishMidpoint;
    public GameObject TouchEffectPrefab;
    public bool isGameOver;
    /// <summary>
    /// The player's finishing place; Start sets it to 1, and the finish line script overwrites it
    /// with PositionTaken when the player crosses. ShowFireworks and ShowFinalScreen read it.
    /// </summary>
    public int PlayerPosition;
    /// <summary>
    /// Seconds left before CheckFinishTimer sets the finish flags; every running copy of that
    /// coroutine reads this same field.
    /// </summary>
    private float finishWaitTime;
    public bool ShowFinish;
    public bool ShouldAllowBoost;
    public bool isInTutorialMode;
    public bool hasRaceStarted;
    /// <summary>
    /// Whole seconds for the countdown; Start sets 3 and Reset sets 4. ShowCountDown decrements it
    /// to 0, so it has to be set again before another countdown.
    /// </summary>
    public float countDownTime;
    public bool isCountDownOn;
    public bool HasFireworksStarted;
    public Vector3 tutorialPosition;
    public Vector3 racePosition;
    public Vector3 PlayerGameStartPosition;
    public Vector3 Opponent1GameStartPosition;
    public Vector3 Opponent2GameStartPosition;
    public Vector3 Opponent4GameStartPosition;
    public Vector3 Opponent5GameStartPosition;
    [HideInInspector] public bool PlayerDoneMoving;
    /// <summary>
    /// Filled by CreateOpponents in the order opponent1, opponent2, opponent3; ShowOpponents
    /// activates every entry.
    /// </summary>
    public List<GameObject> Opponents;
    public GameObject FirstPlace;
    public GameObject SecondPlace;
    public GameObject ThirdPlace;
    public GameObject BlackBG;
    public GameObject TouchEffect;
    public GameObject TreasureChest;
    public GameObject RewardEffect;
    public GameObject GlowEffect;
    public bool isGameLoadingDone;
    public bool AllPlayersReached;
    /// <summary>
    /// NumPlayersAtFinishLine counts arrivals, and PositionTaken is the place given to the latest
    /// arrival, read by the finish line script right after each increment.
    /// </summary>
    public int NumPlayersAtFinishLine;
    public int PositionTaken;
    public GameObject FireworksPrefab;
    public AudioClip BoostEffectClip;
    public AudioClip CountDownThree;
    public AudioClip CountDownTwo;
    public AudioClip  CountDownOne;
    public AudioClip CountDownGo;
    public DragonType SelectedDragon;

    public GoTween treasureTween;

    public bool IsInFinalStandScreen;

    private void Start()
    {
        // Values 0 and 1 both map to the fire dragon; any other value matches no case and leaves
        // SelectedDragon at whatever it already holds, which CreateOpponents needs to be one of
        // its four handled types.
        int selection = SaveData.GetIntData ("DragonSelection");
		switch(selection)
		{
			case 0:
			case 1:
				SelectedDragon = DragonType.FireDragon;
				break;

			case 2:
				SelectedDragon = DragonType.CopperDragon;
				break;

			case 3:
				SelectedDragon = DragonType.PoisonDragon;
				break;

			case 4:
				SelectedDragon = DragonType.ForgeDragon;
				break;
		}

        instance = this;
        hasGameStarted = false;
        PlayerPosition = 1;
        isGameOver = false;
        ShowFinish = false;
        hasRaceStarted = false;
        isCountDownOn = false;
        countDownTime = 3.0f;
        isInTutorialMode = false;
        PlayerDoneMoving = false;
        NumPlayersAtFinishLine = 0;
        // The player is created first, so it sits ahead of the opponents in the race position
        // manager's Players list.
        CreatePlayer();
        CreateOpponents();
        // isGameLoadingDone is cleared on the next line, yet it still ends up true about 0.1 s
        // later, because Invoke runs WaitStart after the delay rather than at once.
        Invoke("WaitStart", 0.1f);
        isGameLoadingDone = false;
        GUIManager.instance.ShowGamePanel(false);
        BlackBG.SetActive (false);
    }
    /// <summary>
    /// The chest sequence is chained with Invoke: message, chest after 3 s, open after 0.5 s,
    /// reward after 0.1 s, final screen after 0.8 s, about 4.4 s in all.
    /// </summary>
    public void ShowTreasureChestMsg()
    {
        // The amount shown is a local literal; the coins were already added in ShowFireworks, and
        // this method changes no balance.
        int reward = 100;
        string msg = string.Format("Here are {0} coins as a reward !", reward);
        GUIManager.instance.ShowWizardMsg(msg);
        Invoke("ShowTreasureChest",3);
    }

    public void ShowTreasureChest(){
        BlackBG.SetActive (true);
        // Scales the chest to 0.8 over half a second, then the completion handler shakes it about
        // z. OpenTreasureChest is invoked after the same 0.5 s, so the sprite swap lands about
        // when the shake begins.
        treasureTween = Go.to (TreasureChest.transform, 0.5f, new GoTweenConfig ().scale (0.8f));
        treasureTween.setOnCompleteHandler (y => {
            Go.to (TreasureChest.transform, 0.5f, new GoTweenConfig ().shake (new Vector3 (0f, 0f, 10f), GoShakeType.Eulers, 3, false));
        });

        Invoke ("OpenTreasureChest", 0.5f);
    }

    public void OpenTreasureChest(){
        TreasureChest.GetComponent<UISprite> ().spriteName = "chest_02";
        Invoke ("ShowReward", 0.1f);
    }

    public void ShowReward(){
        GameManager.Instance.PlaySoundEffectForFile("Buy_Chest_Cash_44k");
        RewardEffect.SetActive (true);
        Invoke ("ShowFinalScreen",0.8f);
    }
    public void ShowFinalScreen()
    {
        // Stores the place so it outlives this scene; both the treasure chain and the path for
        // fourth place or lower end here.
        SaveData.SaveIntData("PlayerPosition", PlayerPosition);
        GUIManager.instance.ShowTutorialPanel(false);
        GUIManager.instance.ShowFinalPanel();
    }
    private void WaitStart()
    {
        isGameLoadingDone = true;
    }
    void CreatePlayer()
    {
        GameObject player;

        string prefabName = "FireSpinePrefab";
        // Any type not listed falls back to the fire prefab, so the player is always spawned even
        // when the opponent branches below match nothing.
        if (SelectedDragon == DragonType.CopperDragon)
            prefabName = "CopperSpinePrefab";
        else if (SelectedDragon == DragonType.ForgeDragon)
            prefabName = "ForgeSpinePrefab";
        else if (SelectedDragon == DragonType.PoisonDragon)
            prefabName = "PoisonSpinePrefab";
        else if (SelectedDragon == DragonType.FireDragon)
            prefabName = "FireSpinePrefab";
        else
            prefabName = "FireSpinePrefab";

        // Resources.Load returns an Object, so the cast expects the named prefab to exist and to
        // be a GameObject. The player is marked isPlayer, and the camera follows it.
        player = (GameObject)Instantiate(Resources.Load(prefabName));
        player.transform.position = PlayerGameStartPosition;
        player.tag = "Player";
        player.GetComponent<PlayerScript>().isPlayer = true;
        RacePositionManager.GetComponent<RacePositionManager>().Players.Add(player);
        CameraFollow.instance.target = player.transform;
    }

    void CreateOpponents()
    {
        GameObject opponent1 = null, opponent2 = null, opponent3 = null;

        // Each branch picks three prefabs other than the player's own type and uses start slots
        // Opponent1, Opponent2 and Opponent4. In the copper branch opponent3 takes slot 2 and
        // opponent2 slot 4, so list order differs from slot order there.
        if (SelectedDragon == DragonType.CopperDragon)
        {
            opponent1 = (GameObject)Instantiate(Resources.Load("ForgeSpinePrefab"));
            opponent1.transform.position = Opponent1GameStartPosition;
            opponent1.tag = "Opponent";

            opponent3 = (GameObject)Instantiate(Resources.Load("FireSpinePrefab"));
            opponent3.transform.position = Opponent2GameStartPosition;
            opponent3.tag = "Opponent";

            opponent2 = (GameObject)Instantiate(Resources.Load("IceSpinePrefab"));
            opponent2.transform.position = Opponent4GameStartPosition;
            opponent2.tag = "Opponent";
        }
        else if (SelectedDragon == DragonType.ForgeDragon)
        {
            opponent1 = (GameObject)Instantiate(Resources.Load("BrassSpinePrefab"));
            opponent1.transform.position = Opponent1GameStartPosition;
            opponent1.tag = "Opponent";

            opponent2 = (GameObject)Instantiate(Resources.Load("PoisonSpinePrefab"));
            opponent2.transform.position = Opponent2GameStartPosition;
            opponent2.tag = "Opponent";

            opponent3 = (GameObject)Instantiate(Resources.Load("FireSpinePrefab"));
            opponent3.transform.position = Opponent4GameStartPosition;
            opponent3.tag = "Opponent";
        }
        else if (SelectedDragon == DragonType.PoisonDragon)
        {
            opponent1 = (GameObject)Instantiate(Resources.Load("BrassSpinePrefab"));
            opponent1.transform.position = Opponent1GameStartPosition;
            opponent1.tag = "Opponent";

            opponent2 = (GameObject)Instantiate(Resources.Load("FireSpinePrefab"));
            opponent2.transform.position = Opponent2GameStartPosition;
            opponent2.tag = "Opponent";

            opponent3 = (GameObject)Instantiate(Resources.Load("CopperSpinePrefab"));
            opponent3.transform.position = Opponent4GameStartPosition;
            opponent3.tag = "Opponent";
        }
        else if (SelectedDragon == DragonType.FireDragon)
        {
            opponent1 = (GameObject)Instantiate(Resources.Load("ForgeSpinePrefab"));
            opponent1.transform.position = Opponent1GameStartPosition;
            opponent1.tag = "Opponent";

            opponent2 = (GameObject)Instantiate(Resources.Load("CopperSpinePrefab"));
            opponent2.transform.position = Opponent2GameStartPosition;
            opponent2.tag = "Opponent";

            opponent3 = (GameObject)Instantiate(Resources.Load("IceSpinePrefab"));
            opponent3.transform.position = Opponent4GameStartPosition;
            opponent3.tag = "Opponent";
        }

        // These lines expect every branch above to have assigned all three references. Boost
        // renderers are hidden, and the racers stay inactive until StartCountDown calls
        // ShowOpponents.
        opponent1.GetComponent<PlayerScript>().Booster.GetComponent<Renderer>().enabled = false;
        opponent2.GetComponent<PlayerScript>().Booster.GetComponent<Renderer>().enabled = false;
        opponent3.GetComponent<PlayerScript>().Booster.GetComponent<Renderer>().enabled = false;

        opponent1.SetActive(false);
        opponent2.SetActive(false);
        opponent3.SetActive(false);

        Opponents.Add(opponent1);
        Opponents.Add(opponent2);
        Opponents.Add(opponent3);
        RacePositionManager.GetComponent<RacePositionManager>().Players.Add(opponent1);
        RacePositionManager.GetComponent<RacePositionManager>().Players.Add(opponent2);
        RacePositionManager.GetComponent<RacePositionManager>().Players.Add(opponent3);
    }

    /// <summary>
    /// Each call takes the next place: the third arrival makes NumPlayersAtFinishLine 3 and
    /// PositionTaken 3. isGameOver is set only when the arrival is the player.
    /// </summary>
    public void IncrementPlayersAtFinish(string playerTag)
    {
        NumPlayersAtFinishLine++;
        PositionTaken = NumPlayersAtFinishLine;

        if (playerTag == "Player")
        {
            isGameOver = true;
        }

        // Four racers in all, the player plus three opponents, end the race. The finish flags
        // follow about 2.5 s later: the 2 s Invoke plus the 0.5 s timer. A fifth call would
        // schedule it again.
        if (NumPlayersAtFinishLine >= 4)
        {
            Invoke("Waitforfinish", 2.0f);
        }
    }

    public void Waitforfinish()
    {
        ShowFinishAnimation(0.5f);
    }

    public void ShowFinishAnimation(float time)
    {
        StopCoroutine(CheckFinishTimer());
        // The coroutine reads this field every frame, so setting it also restarts the wait for any
        // loop that is already running.
        finishWaitTime = time;
        StartCoroutine(CheckFinishTimer());
    }

    IEnumerator CheckFinishTimer()
    {
        while (finishWaitTime > 0)
        {
            finishWaitTime -= Time.deltaTime;
            // Yielding 0 resumes on the next frame, so the wait is summed from real frame times
            // through deltaTime.
            yield return 0;
        }
        GUIManager.instance.ShowGamePanel(false);
        CameraFollow.instance.ShouldFollow = false;
        ShowFinish = true;
    }

    public void StartCountDown()
    {
        // The guard turns repeat calls into no-ops once a countdown is under way; only Reset
        // clears isCountDownOn.
        if(!isCountDownOn)
        {
            StopCoroutine(WaitForOpponents());
            ShowOpponents();
            isCountDownOn = true;
            StartCoroutine(WaitForOpponents());
        }
    }

    IEnumerator WaitForOpponents()
    {
        // The opponents stand visible for one second before the countdown begins.
        yield return new WaitForSeconds(1.0f);
        StopCoroutine(ShowCountDown());
        isCountDownOn = true;
        StartCoroutine(ShowCountDown());
    }

    public void ShowOpponents()
    {
        foreach(GameObject op in Opponents)
        {
            op.SetActive(true);
        }
    }

    IEnumerator ShowCountDown()
    {
        GUIManager.instance.ShowGamePanel(true);
        GUIManager.instance.ShowPositionLabel(false);
        // From Start's 3: after 1 s it is 2 and shows READY!, after 2 s it is 1 and shows SET!,
        // and after 3 s it is 0, so the loop exits and GO! follows.
        while (countDownTime > 0)
        {
            yield return new WaitForSeconds(1.0f);
            countDownTime--;

            // Reached only when the count starts at 4, as after Reset; it plays the clip without
            // changing the label.
            if (countDownTime == 3)
            {
                GameManager.Instance.PlaySoundEffect(instance.CountDownThree);
            }
            else if (countDownTime == 2)
            {
                GUIManager.instance.UpdateGameLabel("READY!");
                GameManager.Instance.PlaySoundEffect(instance.CountDownTwo);
            }
            else if (countDownTime == 1)
            {
                GUIManager.instance.UpdateGameLabel("SET!");
                GameManager.Instance.PlaySoundEffect(instance.CountDownOne);
            }
        }
        GUIManager.instance.UpdateGameLabel("GO!");
        GUIManager.instance.ShowPositionLabel(true);
        GameManager.Instance.PlaySoundEffect(instance.CountDownGo);
        // hasRaceStarted becomes true only here, after GO! has been shown.
        instance.hasRaceStarted = true;
        yield return 0;
    }

    public void ShowTutorialText()
    {
        if (!isInTutorialMode)
        {
            GUIManager.instance.ShowTutorialPanel(true);
            GUIManager.instance.ShowTutorialBoard(true);
            isInTutorialMode = true;
        }
    }

    public void ShowFireworks()
    {
        // Runs once, since Reset does not clear HasFireworksStarted.
        if(!HasFireworksStarted)
        {
            GUIManager.instance.ShowGamePanel(false);
            IsInFinalStandScreen = true;
            // First place and places 2 and 3 each get 100 coins; lower places get none.
            if(GameControllerScript.instance.PlayerPosition == 1)
            {
                PlayerProfile.Coins += 100;
                GameManager.Instance.PlaySoundEffectForFile("dragonvale_races_race_win");
                GUIManager.instance.ShowWizardMsg("Well chosen Dragon Master, You Won !");
            }
            else if(GameControllerScript.instance.PlayerPosition == 2 || GameControllerScript.instance.PlayerPosition == 3)
            {
                PlayerProfile.Coins += 100;
                GameManager.Instance.PlaySoundEffectForFile("dragonvale_races_race_place");
                GUIManager.instance.ShowWizardMsg("You almost had it\n Dragon Master ! ");
            }
            else
            {
                GameManager.Instance.PlaySoundEffectForFile("dragonvale_races_race_lose");
                GUIManager.instance.ShowWizardMsg("You have much to learn\n Dragon Master ! ");
            }
            GameManager.Instance.PlaySoundEffectForFile("Stadium_Cheer");
            GameObject fireWorks = (GameObject)Instantiate(FireworksPrefab);
            fireWorks.transform.position = FirstPlace.transform.position;
            HasFireworksStarted = true;
            // Places 1 to 3 go through the treasure chest chain and reach the final screen about
            // 7.4 s later (3 s plus 4.4 s); other places go straight there after 4 s.
            if(GameControllerScript.instance.PlayerPosition >= 1 && GameControllerScript.instance.PlayerPosition <= 3)
            {
                Invoke("ShowTreasureChestMsg",3.0f);
            }
            else
            {
                Invoke("ShowFinalScreen",4.0f);
            }
        }
    }
    public void ShowFinishLineFireWorks()
    {
        GameObject fireWorks = (GameObject)Instantiate(FireworksPrefab);
        GameObject finishline = GameObject.FindGameObjectWithTag("FinishLine");
        // Adds half the screen size in pixels to the camera's world position: with the camera at
        // (10, 0) on a 1024 by 768 screen, the fireworks land at (522, 384), using FirstPlace's z.
        fireWorks.transform.position = new Vector3(Camera.main.transform.position.x + Screen.width * 0.5f, Camera.main.transform.position.y + Screen.height * 0.5f, FirstPlace.transform.position.z);
    }

    public void ShowTouch(Vector3 location)
    {
        // Created once and kept in TouchEffect, parented beside the GUI camera on layer 9; later
        // touches replay its particle system instead of spawning another one.
        if (!TouchEffect)
        {
            TouchEffect = (GameObject)Instantiate(TouchEffectPrefab);
            TouchEffect.transform.parent = GUIManager.instance.GUICamera.transform.parent;
            TouchEffect.layer = 9;
        }
        else
        {
            TouchEffect.GetComponent<ParticleSystem>().Play();
        }
        TouchEffect.transform.position = location;
    }

    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is added or reset.
    /// It restores the race flags but sets a countdown of 4 instead of Start's 3, and it leaves
    /// PlayerPosition, PositionTaken, HasFireworksStarted and the spawned racers as they are.
    /// </summary>
    public void Reset()
    {
        hasGameStarted = false;
        isGameOver = false;
        ShowFinish = false;
        hasRaceStarted = false;
        isCountDownOn = false;
        countDownTime = 4.0f;
        isInTutorialMode = false;
        PlayerDoneMoving = false;
        NumPlayersAtFinishLine = 0;
    }
}

/*
 * Builds every scene and prefab in code and registers the builders with Engine under the paths the
 * game's scripts load them by; Program.Start calls Register before loading the first scene. A
 * scene builder usually makes a UI root with its tagged camera and a GameInitializer holding the
 * managers' prefabs, then adds the scene's script. It then lets Wiring fill the remaining
 * references, and afterwards gives the made parts their components, captions, parents and hidden
 * state. Prefabs are fetched with Engine.Prefab by their registered path. Objects left deactivated
 * are skipped by the host's show, tap and inspect commands until a script activates them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DragonVale.Constants;
using InteractiveAdWidget;
using UnityEngine;

/// <summary>
/// The scenes and prefabs the scripts load, each built as its Unity scene would hold it: the scripts on
/// their objects with the inspector fields they need set (Wiring does the rest). Every scene holds a
/// GameInitializer with the managers' prefabs.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Most of these lines only store a builder under its path. RegisterRace and the dragon loop
	/// are different: they read the Characters and Zones resources while Register runs, so those
	/// files are needed at start-up and not only when a race loads.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterPrefab("Managers/GameManager", GameManagerPrefab);
		Engine.RegisterPrefab("Managers/FlurrySessionManager", FlurryPrefab);
		Engine.RegisterPrefab("Managers/GhostInterface", GhostInterfacePrefab);
		Engine.RegisterPrefab("Prefabs/TutorialPrefab", TutorialPrefab);
		Engine.RegisterPrefab("Prefabs/AccountMigrationPopup", AccountMigrationPopupPrefab);
		Engine.RegisterPrefab("Prefabs/Ad/Enemy", AdEnemyPrefab);
		Engine.RegisterPrefab("Prefabs/Ad/Star", AdStarPrefab);
		Engine.RegisterPrefab("Prefabs/Ad/Bird", AdBirdPrefab);
		Engine.RegisterPrefab("Prefabs/Ad/Shield", AdShieldPrefab);
		Engine.RegisterScene("MainMenu", MainMenuScene);
		Engine.RegisterScene("Loading", LoadingScene);
		Engine.RegisterScene("AdStartScene", AdStartScene);
		Engine.RegisterPrefab("Prefabs/FriendsCornerScoreItem", FriendScorePrefab);
		Engine.RegisterPrefab("Prefabs/GiftItem", GiftItemPrefab);
		Engine.RegisterScene("FriendsCornerScene", FriendsCornerScene);
		Engine.RegisterPrefab("Platforms/WoodlandTiles", delegate { return new GameObject("WoodlandTiles", typeof(tk2dSpriteCollectionData)); });
		Engine.RegisterPrefab("Platforms/DowntownTiles", delegate { return new GameObject("DowntownTiles", typeof(tk2dSpriteCollectionData)); });
		Engine.RegisterScene("LevelSections", LevelSectionsScene);
		Engine.RegisterScene("MapProgressionScene", MapProgressionScene);
		Engine.RegisterScene("GameModeScene", GameModeScene);
		Engine.RegisterScene("Tutorial", TutorialScene);
		Engine.RegisterPrefab("Prefabs/DailyAwardsPopup", DailyAwardsPopupPrefab);
		Engine.RegisterPrefab("Prefabs/CoinsRewardPopup", CoinsRewardPopupPrefab);
		Engine.RegisterPrefab("Prefabs/LowEnergyPopup", LowEnergyPopupPrefab);
		Engine.RegisterPrefab("Prefabs/CharacterUpgradePopup", CharacterUpgradePopupPrefab);
		Engine.RegisterPrefab("Prefabs/OfferPopup", OfferPopupPrefab);
		Engine.RegisterPrefab("Prefabs/RateUsPrefab", RateUsPrefab);
		Engine.RegisterPrefab("Prefabs/FriendsGiftPopup", FriendsGiftPopupPrefab);
		Engine.RegisterScene("ZoneSelectionScene", ZoneSelectionScene);
		RegisterRace();
		Engine.RegisterScene("WinningScreen", WinningScreen);
		// Each name becomes its prefab path; for example, "Ice" is registered as "IceSpinePrefab".
		foreach (string dragon in new string[] { "Fire", "Copper", "Poison", "Forge", "Ice", "Brass" })
		{
			// path is declared inside the loop body, so each delegate captures its own copy: the
			// builder registered on the second pass builds CopperSpinePrefab, not the last name of
			// the array.
			string path = dragon + "SpinePrefab";
			Engine.RegisterPrefab(path, delegate { return DragonPrefab(path); });
		}
		Engine.RegisterPrefab("Prefabs/Fireworks", delegate { return Sprite("Fireworks", "fireworks"); });
		Engine.RegisterScene("MainScene", MainScene);
		Engine.RegisterPrefab("Prefabs/Store/MyCharacter", MyCharacterPrefab);
		Engine.RegisterPrefab("Prefabs/Store/InAppItem", InAppItemPrefab);
		Engine.RegisterScene("StoreFrontScene", StoreFrontScene);
		Engine.RegisterScene("StoreMyCharactersScene", StoreMyCharactersScene);
		Engine.RegisterScene("StoreInAppItemsScene", StoreInAppItemsScene);
	}

	#region Helpers

	// Sets an inspector field, public or [SerializeField].
	public static void Set(object target, string field, object value)
	{
		// GetField searches the runtime type, so private fields declared on a base class are not
		// found. A name it does not find makes GetField return null, and the SetValue call then
		// throws, so a misspelled field stops the scene build there.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	// The UI root with its camera (the main camera, carrying NGUI's UICamera).
	static Transform UiRoot()
	{
		// The root sits at the scene's top level; everything a builder parents to it moves with
		// it.
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		// The camera carries NGUI's UICamera, so it is the one that delivers touch events to
		// widgets under this root.
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(UICamera));
		// The tag makes this camera Camera.main, which is what the host's tap uses to project an
		// object to a screen point.
		cam.tag = "MainCamera";
		cam.transform.parent = root.transform;
		// At z -100, looking along +z, the camera sees the widgets placed at z 0.
		cam.transform.localPosition = new Vector3(0, 0, -100);
		return root.transform;
	}

	static GameInitializer Initializer()
	{
		GameInitializer initializer = new GameObject("GameInitializer").AddComponent<GameInitializer>();
		// These two fields go through Set, which reaches them whether they are public or
		// [SerializeField]; the ghost prefab field below is assigned directly.
		Set(initializer, "m_GameManager", Engine.Prefab("Managers/GameManager"));
		Set(initializer, "m_FlurrySessionManager", Engine.Prefab("Managers/FlurrySessionManager"));
		initializer.m_GhostInterfacePrefab = Engine.Prefab("Managers/GhostInterface");
		return initializer;
	}

	// A tappable button: a collider and a caption.
	static void Button(GameObject button, string caption)
	{
		// The 200 by 80 collider is what makes the object receive NGUI's press and click events.
		// The host's tap also checks that a collider, if there is one, is enabled before it sends
		// them.
		button.AddComponent<BoxCollider>().size = new Vector3(200, 80, 1);
		// The caption lives on a child named "Label", so the host's show lists it under the
		// button's path followed by "/Label".
		GameObject label = new GameObject("Label", typeof(UILabel));
		label.transform.parent = button.transform;
		label.GetComponent<UILabel>().text = caption;
	}

	static GameObject At(GameObject go, float x, float y)
	{
		// This sets localPosition, so the numbers are relative to the parent at the time of the
		// call. A later transform.parent assignment keeps the world position, so an object placed
		// at the root and then parented keeps its world spot, not these numbers.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	// A body meeting others by trigger: a trigger collider of the given size and a kinematic rigidbody,
	// with a tag.
	static GameObject Body(GameObject go, string tag, float width, float height)
	{
		// Scripts that meet this body can tell it apart by this tag, for example "Enemy" or
		// "Power" in the ad and "Player" for the racers.
		go.tag = tag;
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The collider is 100 deep, so bodies at slightly different z values still overlap.
		box.size = new Vector3(width, height, 100);
		box.isTrigger = true;
		// Unity sends trigger messages only when at least one of the two colliders has a
		// rigidbody. Making it kinematic keeps physics from moving the body, so only its scripts
		// set where it is.
		go.AddComponent<Rigidbody>().isKinematic = true;
		return go;
	}

	static void Under(Component child, GameObject parent)
	{
		Under(child.gameObject, parent);
	}

	static void Under(GameObject child, GameObject parent)
	{
		child.transform.parent = parent.transform;
	}

	static void Label(GameObject parent, string text)
	{
		GameObject label = new GameObject("Text", typeof(UILabel));
		label.transform.parent = parent.transform;
		label.GetComponent<UILabel>().text = text;
	}

	// A tween that waits to be played, moving the object in from the left.
	static TweenPosition Slide(GameObject go, GameObject receiver)
	{
		// The tween spans 3000 units in half a second and passes x 0 on the way. Because it starts
		// disabled, nothing moves until a script enables or plays it.
		TweenPosition tween = go.AddComponent<TweenPosition>();
		tween.from = new Vector3(-1500, 0, 0);
		tween.to = new Vector3(1500, 0, 0);
		tween.duration = 0.5f;
		// When the tween ends, it sends its callWhenFinished message, if one is named, to this
		// receiver. A null receiver means the end is reported nowhere.
		tween.eventReceiver = receiver;
		tween.enabled = false;
		return tween;
	}

	// The HUD bar at the top of the menu screens: the player badge, the counts, the energy bar with its
	// points (each with the tweens of its drop animation) and the add button.
	public static HudBarScript HudBar(Transform parent)
	{
		// HudBar is used by the world map and by every StoreScreen, including the game modes, so a
		// change here shows on all of them.
		HudBarScript hud = new GameObject("HudBar").AddComponent<HudBarScript>();
		hud.transform.parent = parent;
		At(hud.gameObject, 0, 500);
		// The energy bar is made here rather than by Wiring so that its point list can be sized
		// before the loop below walks it.
		hud.m_energyBar = new GameObject("EnergyBar").AddComponent<EnergyBarScript>();
		hud.m_energyBar.transform.parent = hud.transform;
		// The bar gets one point per unit of PlayerProfile.MaxEnergyPoints, so raising that
		// maximum adds points here without any other change.
		Wiring.FillList(hud.m_energyBar, "m_EnergyPointsList", PlayerProfile.MaxEnergyPoints);
		foreach (GameObject point in hud.m_energyBar.m_EnergyPointsList)
		{
			point.AddComponent<UISprite>().spriteName = "energy";
			// Both tweens start disabled, so a point stays still and fully shown until the bar
			// plays its drop.
			point.AddComponent<TweenPosition>().enabled = false;
			point.AddComponent<TweenAlpha>().enabled = false;
		}
		// The parts touched after this line exist only once Fill has run, which is why they get
		// their components after it.
		Wiring.Fill(hud);
		// The badge background gets a collider without a caption, so it takes taps but shows no
		// label.
		hud.m_PlayerHudBG.AddComponent<BoxCollider>();
		hud.m_AddButton.AddComponent<UIImageButton>();
		Button(hud.m_AddButton, "+");
		hud.m_AddButton.AddComponent<UISprite>().spriteName = "hud_add_icon";
		foreach (GameObject part in new GameObject[] { hud.m_BackgroundTexture, hud.m_PlayerAvatar })
			part.AddComponent<UISprite>();
		hud.m_PlayerName.AddComponent<UILabel>();
		hud.m_BackButton.AddComponent<UISprite>();
		return hud;
	}

	// Three rows of a friend's best time on a level: the picture, the time and the stars.
	static List<FriendListItem> FriendRows()
	{
		// The rows are made at the scene's top level; ChallengeScene and WinningScreen move them
		// under their friends grid after Fill.
		List<FriendListItem> rows = new List<FriendListItem>();
		for (int i = 0; i < 3; i++)
		{
			FriendListItem friend = new GameObject("Friend" + i).AddComponent<FriendListItem>();
			// Each row gets three star slots, matching the three stars of a level's best time.
			Wiring.FillList(friend, "m_StarsList", 3);
			// Fill hands back the script it filled, so the chain reaches the row's m_Time object
			// to give it its label.
			Wiring.Fill(friend).m_Time.AddComponent<UILabel>();
			Picture(friend.m_ProfilePic);
			rows.Add(friend);
		}
		return rows;
	}

	#endregion

	#region Managers

	static GameObject GameManagerPrefab()
	{
		GameObject go = new GameObject("GameManager");
		// Resources.Load gives null when the clip is missing, so the source then stays silent
		// rather than failing.
		go.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/MenuMusic");
		GameManager manager = go.AddComponent<GameManager>();
		manager.m_fAppVersion = 1.2f;
		manager.m_fGravity = 1500f;
		manager.m_fGameMoveSpeed = 300f;
		manager.m_fGameJumpSpeed = 600f;
		manager.m_fSpeedRunFactor = 2f;
		manager.m_fRetainSpeedInvokeInterval = 0.5f;
		manager.m_fRetainSpeedFactor = 0.9f;
		manager.m_bPowerCollectionProbability = true;
		// A sheet per character: its family is its name, its collection its atlas.
		List<CharacterSheet> sheets = new List<CharacterSheet>();
		// When the Characters resource is missing, DeSerializeFromResource returns null and this
		// foreach throws, so the manager prefab cannot be built without it.
		foreach (Character character in Util.DeSerializeFromResource<List<Character>>("Characters"))
		{
			CharacterSheet sheet = new CharacterSheet();
			// The character's name is the family a sheet is found by, and its atlas names the
			// sprite collection.
			sheet.m_sCharacterFamily = character.Name;
			sheet.m_CollectionName = character.CharacterAtlas;
			sheets.Add(sheet);
		}
		manager.m_CharacterSheets = sheets.ToArray();
		return go;
	}

	static GameObject FlurryPrefab()
	{
		// The script is passed to the constructor, so the object has it from the start without a
		// separate AddComponent.
		GameObject go = new GameObject("FlurrySessionManager", typeof(FlurrySessionManager));
		go.tag = "FlurrySessionManager";
		return go;
	}

	static GameObject GhostInterfacePrefab()
	{
		return new GameObject("GhostInterface", typeof(GhostingInterface));
	}

	#endregion

	#region Menus

	/// <summary>
	/// The UI root comes first, so its camera is Camera.main before the menu and the initializer
	/// exist.
	/// </summary>
	static void MainMenuScene()
	{
		Transform root = UiRoot();
		Initializer();
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.transform.parent = root;
		// The menu keeps the root's UICamera, the one that delivers its touches.
		menu.m_Camera = root.GetComponentInChildren<UICamera>();
		menu.m_AccoutMigrationPopupPrefab = Engine.Prefab("Prefabs/AccountMigrationPopup");
		// Every menu field used below is non-null only after this Fill.
		Wiring.Fill(menu);
		Button(menu.m_PlayButton, "Play");
		Button(menu.m_FriendsButton, "Friends");
		Button(menu.m_StoreButton, "Store");
		Button(menu.m_SettingsButton, "Settings");
		Button(menu.m_AchievementsButton, "Achievements");
		GameObject settings = menu.m_SettingsGroup;
		// The input edits the text of the player-name label it sits on, because that label is also
		// named as the input's label.
		UIInput nameInput = menu.m_PlayerName.gameObject.AddComponent<UIInput>();
		nameInput.label = menu.m_PlayerName;
		Under(menu.m_PlayerName, settings);
		// Both sound buttons start with the caption "On"; the menu script is what changes it.
		foreach (GameObject button in new GameObject[] { menu.m_SoundButton, menu.m_SoundFxButton })
		{
			Button(button, "On");
			Under(button, settings);
		}
		Button(menu.m_ResetProgress, "Reset progress");
		Button(menu.m_EmailButton, "Support");
		Button(menu.m_DoneButton, "Done");
		menu.m_FacebookButton.gameObject.AddComponent<BoxCollider>();
		// Parenting these parts under the settings group hides them along with it once it is
		// deactivated below.
		foreach (GameObject part in new GameObject[] { menu.m_ResetProgress, menu.m_EmailButton, menu.m_DoneButton, menu.m_FacebookButton.gameObject, menu.m_Loader.gameObject })
			Under(part, settings);
		// The group is inactive, so the host's show and tap do not see the settings controls until
		// the menu shows the group.
		settings.SetActive(false);
		menu.m_FacebookLoginLoader.SetActive(false);
		// The popup's OK and Cancel messages go to the menu's object; the listener is set before
		// Popup hides it.
		menu.m_Popup.m_ListenerObject = menu.gameObject;
		Popup(menu.m_Popup);
	}

	static GameObject TutorialPrefab()
	{
		// The UIPanel on the root is what draws the tutorial's widgets as one panel.
		GameObject go = new GameObject("TutorialPrefab", typeof(UIPanel));
		FirstTimeTutorialScript tutorial = go.AddComponent<FirstTimeTutorialScript>();
		// Six step objects are made. The lines below put parts under steps 0 to 4, so step 5 stays
		// empty.
		Wiring.FillList(tutorial, "m_Tutorials", 6);
		Wiring.Fill(tutorial);
		// The steps are copied to an array so each can be picked by index below.
		GameObject[] steps = tutorial.m_Tutorials.ToArray();
		Button(tutorial.m_TestRunButton, "Test race");
		Under(tutorial.m_TestRunButton, steps[0]);
		Button(tutorial.m_FacebookLoginButton, "Login with Facebook");
		Button(tutorial.m_SkipFacebookButton, "Later");
		// Step 1 holds the social login step: login, Later, its character, its message box and the
		// loader.
		foreach (GameObject part in new GameObject[] { tutorial.m_FacebookLoginButton, tutorial.m_SkipFacebookButton, tutorial.m_Tutorial0Character, tutorial.m_Tutorial0MessageBox, tutorial.m_Loader.gameObject })
			Under(part, steps[1]);
		Label(tutorial.m_Tutorial0MessageBox, "Connect with Facebook to race your friends");
		// The name input and the label it types into are on one object, so the typed name shows
		// where the input is.
		tutorial.m_PlayerNameInput.label = tutorial.m_PlayerNameInput.gameObject.AddComponent<UILabel>();
		Button(tutorial.m_PlayerNameEnterButton, "Go");
		// Step 2 holds the name entry: the input, Go, its character and its message box.
		foreach (GameObject part in new GameObject[] { tutorial.m_PlayerNameInput.gameObject, tutorial.m_PlayerNameEnterButton, tutorial.m_Tutorial1Character, tutorial.m_Tutorial1MessageBox })
			Under(part, steps[2]);
		Label(tutorial.m_Tutorial1MessageBox, "What is your name?");
		Button(tutorial.m_ThanksButton, "Thanks");
		// Step 3 holds the thanks step; step 4 holds Go race and Close.
		foreach (GameObject part in new GameObject[] { tutorial.m_Tutorial2Message.gameObject, tutorial.m_ThanksButton, tutorial.m_Tutorial2Character, tutorial.m_Tutorial2MessageBox })
			Under(part, steps[3]);
		Button(tutorial.m_GoRaceButton, "Go race");
		Button(tutorial.m_CloseButton, "Close");
		Under(tutorial.m_GoRaceButton, steps[4]);
		Under(tutorial.m_CloseButton, steps[4]);
		// When the social login box has slid out, the name step shows.
		Slide(tutorial.m_Tutorial0Character, null);
		Slide(tutorial.m_Tutorial0MessageBox, go).callWhenFinished = "EnableCurrentTutorial";
		Slide(tutorial.m_Tutorial1Character, null);
		Slide(tutorial.m_Tutorial1MessageBox, go);
		Slide(tutorial.m_Tutorial2Character, null);
		Slide(tutorial.m_Tutorial2MessageBox, go);
		// All steps start hidden; the tutorial script activates the step it shows.
		foreach (GameObject step in steps)
			step.SetActive(false);
		return go;
	}

	static GameObject AccountMigrationPopupPrefab()
	{
		// Fill makes the popup's two buttons before they get their captions.
		AccountMigrationPopup popup = new GameObject("AccountMigrationPopup").AddComponent<AccountMigrationPopup>();
		Wiring.Fill(popup);
		// OK keeps the progress stored on the device; Cancel takes the progress kept online.
		Button(popup.m_OkButton, "Keep local progress");
		Button(popup.m_CancelButton, "Take online progress");
		return popup.gameObject;
	}

	static void LoadingScene()
	{
		// The loading screen has no parts of its own beyond what Fill gives its script; the root's
		// camera is still needed for Camera.main.
		UiRoot();
		Initializer();
		Wiring.Fill(new GameObject("Loading").AddComponent<Loading>());
	}

	#endregion

	#region The playable ad

	/// <summary>
	/// The ad's wall anchors and enemy spawns sit at plus and minus 260. The wall objects are drawn
	/// 40 further out, at plus and minus 300.
	/// </summary>
	const float AdWallX = 260f;

	static GameObject Sprite(string name, string spriteName)
	{
		GameObject go = new GameObject(name);
		// The sprite is named, and this helper is reused outside the ad, as with the fireworks and
		// the dragons.
		go.AddComponent<UISprite>().spriteName = spriteName;
		return go;
	}

	static GameObject AdEnemyPrefab()
	{
		// The enemy and both things it can throw or release are tagged "Enemy", so whatever checks
		// that tag treats stars and birds the same as enemies.
		GameObject go = Body(Sprite("Enemy", "enemy"), "Enemy", 60, 60);
		// The enemy starts invisible and with its collider off, so it neither shows nor triggers
		// anything until its script turns them on.
		go.GetComponent<UISprite>().enabled = false;
		go.GetComponent<BoxCollider>().enabled = false;
		// Each enemy copy keeps the Star prefab to throw.
		go.AddComponent<EnemyScript>().StarPrefab = Engine.Prefab("Prefabs/Ad/Star");
		return go;
	}

	static GameObject AdStarPrefab()
	{
		// A 30 by 30 body, smaller than the 60 by 60 enemy that throws it.
		GameObject go = Body(Sprite("Star", "star"), "Enemy", 30, 30);
		// The prefab leaves the wall placeholders of StarScript unset. Its Update reads one of
		// them every frame, so the thrower must set them on each copy.
		go.AddComponent<StarScript>();
		return go;
	}

	static GameObject AdBirdPrefab()
	{
		GameObject go = Body(Sprite("Bird", "bird"), "Enemy", 60, 40);
		go.AddComponent<BirdFlySprite>();
		return go;
	}

	// A shield falls with the world.
	static GameObject AdShieldPrefab()
	{
		// The shield is tagged "Power", not "Enemy", so it is told apart from the hazards.
		GameObject go = Body(Sprite("Shield", "shield"), "Power", 50, 50);
		go.AddComponent<BuldingMoveScript>();
		return go;
	}

	// A QUARONEX clip holding its buttons; a button answers a tap through the main camera.
	static GameObject Clip(InteractiveNinjaAdController ad, string name, Camera camera, params MonoBehaviour[] buttons)
	{
		// ClipButton parents every button under its clip, so the first button's parent is the clip
		// itself. At least one button must be passed.
		GameObject clip = buttons[0].transform.parent.gameObject;
		// The clip was made unnamed; it takes its name here, so the host can find it as, for
		// example, "WinAnimation".
		clip.name = name;
		clip.transform.parent = ad.transform;
		clip.AddComponent<QUARONEXMovieClip>();
		foreach (MonoBehaviour button in buttons)
			Set(button, "m_Camera", camera);
		// Clips start inactive; the ad controller activates the one it plays, and until then the
		// host cannot tap their buttons.
		clip.SetActive(false);
		return clip;
	}

	static T ClipButton<T>(GameObject clip, string caption, float x, float y) where T : MonoBehaviour
	{
		// The button is named after its caption, so the host can tap it by that name, such as
		// "Retry".
		GameObject button = new GameObject(caption);
		button.transform.parent = clip.transform;
		At(button, x, y);
		Button(button, caption);
		return button.AddComponent<T>();
	}

	static WinLostQuaronexAnimationScript Result(GameObject clip)
	{
		WinLostQuaronexAnimationScript result = clip.AddComponent<WinLostQuaronexAnimationScript>();
		// A missing texture gives null, and then the tick shows no image.
		result.m_tx_CorrectTickMark = Resources.Load<Texture2D>("Textures/tick_right");
		result.m_tx_WrongTickMark = Resources.Load<Texture2D>("Textures/tick_wrong");
		return result;
	}

	static void AdStartScene()
	{
		Transform root = UiRoot();
		Initializer();
		// This is the root's camera, which is also Camera.main; the clip buttons answer taps
		// through it.
		Camera camera = root.GetComponentInChildren<Camera>();
		InteractiveNinjaAdController ad = new GameObject("InteractiveNinjaAd").AddComponent<InteractiveNinjaAdController>();
		ad.transform.parent = root;
		ad.EnemyPrefab = Engine.Prefab("Prefabs/Ad/Enemy");
		ad.m_BirdPowerPrefab = Engine.Prefab("Prefabs/Ad/Bird");
		ad.m_ShieldPowerPrefab = Engine.Prefab("Prefabs/Ad/Shield");
		ChallengesScript challenges = new GameObject("ChallengesPopup").AddComponent<ChallengesScript>();
		challenges.transform.parent = ad.transform;
		// The challenges popup gets two challenge rows, and the ad gets two walls, left and right.
		Wiring.FillList(challenges, "ChallengeItems", 2);
		ad.ChallengesPopup = Wiring.Fill(challenges);
		Wiring.FillList(ad, "Walls", 2);

		GameObject win = new GameObject();
		WinLostQuaronexAnimationScript winResult = Result(win);
		// The win clip has one button, Next. The script keeps the button's object, and the clip
		// keeps its NextButtonScript.
		winResult.m_skipORnextButton = ClipButton<NextButtonScript>(win, "Next", -200, -300).gameObject;
		ad.m_WinAnimation = Clip(ad, "WinAnimation", camera, winResult.m_skipORnextButton.GetComponent<NextButtonScript>());
		GameObject lose = new GameObject();
		WinLostQuaronexAnimationScript loseResult = Result(lose);
		// The lose clip offers Skip at x -200 and Retry at x 200, both at y -300.
		NextButtonScript skip = ClipButton<NextButtonScript>(lose, "Skip", -200, -300);
		RetryButtonScript retry = ClipButton<RetryButtonScript>(lose, "Retry", 200, -300);
		loseResult.m_skipORnextButton = skip.gameObject;
		loseResult.m_RetryButton = retry.gameObject;
		ad.m_LoseAnimation = Clip(ad, "LoseAnimation", camera, skip, retry);
		GameObject install = new GameObject();
		install.AddComponent<InstallQuaronexAnimationScript>();
		// The install clip has Install at (0, -200) and Close in the top right corner at (450,
		// 350).
		ad.m_InstallAnimation = Clip(ad, "InstallAnimation", camera, ClipButton<InstallNowButtonScript>(install, "Install", 0, -200), ClipButton<ClosedButtonScript>(install, "Close", 450, 350));
		// The ad is filled after its clips and lists exist, then each clip's script is filled.
		Wiring.Fill(ad);
		Wiring.Fill(winResult);
		Wiring.Fill(loseResult);
		Wiring.Fill(install.GetComponent<InstallQuaronexAnimationScript>());

		// The walls end up at x -300 and 300, 40 outside the anchors at -260 and 260.
		At(ad.Walls[0].gameObject, -AdWallX - 40, 0);
		At(ad.Walls[1].gameObject, AdWallX + 40, 0);
		// The enemies spawn over each wall at y 700, above the play area.
		At(ad.LeftEnemySpawnPlaceholder, -AdWallX, 700);
		At(ad.RightEnemySpawnPlaceholder, AdWallX, 700);
		At(ad.m_LeftWallAnchor, -AdWallX, 0);
		At(ad.m_RightWallAnchor, AdWallX, 0);
		NinjaScript ninja = ad.Ninja;
		// The ninja starts on the left wall anchor at y -250. As a 60 by 80 "Player" body, it
		// meets the enemies' triggers.
		At(Body(ninja.gameObject, "Player", 60, 80), -AdWallX, -250);
		// The line is 520 wide, exactly the gap from -260 to 260 between the anchors, and hangs at
		// y 600.
		At(Body(ad.LaundryLine, "Extra", 520, 20), 0, 600).AddComponent<ExtrasItemsScript>();
		// A 2000-wide trigger band at y -900, well below the play area. It has no rigidbody of its
		// own, so it meets the ad's bodies through their kinematic ones.
		GameObject floor = At(new GameObject("EnemyCollider"), 0, -900);
		floor.transform.parent = ad.transform;
		floor.AddComponent<BoxCollider>().size = new Vector3(2000, 100, 100);
		floor.GetComponent<BoxCollider>().isTrigger = true;
		floor.AddComponent<EnemyCollider>();

		// The play button gets a collider but no Button caption; its caption is the
		// PlayButtonLabel moved under it, set to "try".
		At(ad.PlayButton, 0, -100).AddComponent<BoxCollider>().size = new Vector3(200, 80, 1);
		Under(ad.PlayButtonLabel, ad.PlayButton);
		ad.PlayButtonLabel.text = "try";
		Button(At(ad.CloseButton, 450, 350), "Close");
		Label(ad.TryOurMiniGameLabelContainer, "Try our mini game!");
		Under(ad.ChallengesPopup, ad.gameObject);
		Under(ad.DistanceLabel, ad.StatLabelsGroup);
		Under(ad.JumpsLabel, ad.StatLabelsGroup);
		Under(ad.CountDownImageContainer, ad.StartLabelsContainer);
		Under(ad.CountDownImage, ad.CountDownImageContainer);
		// The count-down starts on the sprite named "three".
		ad.CountDownImage.spriteName = "three";
	}

	#endregion

	#region Friends

	// A friend's picture: a texture that the picture stand-in fills.
	static void Picture(GameObject picture)
	{
		// The texture is where the downloaded picture is shown.
		picture.AddComponent<UITexture>();
		picture.AddComponent<ImageDownloader>();
	}

	static GameObject FriendScorePrefab()
	{
		// The panel content component lets the score row scroll with the friends' panel.
		FriendsCornerScoreItem row = new GameObject("FriendsCornerScoreItem").AddComponent<FriendsCornerScoreItem>();
		row.gameObject.AddComponent<JuneDragablePanelContent>();
		Wiring.Fill(row);
		Picture(row.m_ProfilePic);
		// The overlay with its text stays hidden; the row's script shows it for a friend with no
		// race.
		Label(row.m_Overlay, "No races yet");
		row.m_Overlay.SetActive(false);
		return row.gameObject;
	}

	static void FriendsCornerScene()
	{
		Transform root = UiRoot();
		Initializer();
		FriendsCornerScene corner = new GameObject("FriendsCornerScene").AddComponent<FriendsCornerScene>();
		corner.transform.parent = root;
		// The scene makes one score row from this prefab per friend.
		corner.m_ScorePrefab = Engine.Prefab("Prefabs/FriendsCornerScoreItem");
		Wiring.Fill(corner);
		Button(corner.m_BackButton, "Back");
		DragablePanel(corner.m_ScoresDragablePanel, corner.m_ScoresGrid);
		// The grid and the no-friends message both start hidden; which one appears depends on what
		// the scene finds.
		corner.m_ScoresGrid.gameObject.SetActive(false);
		corner.m_NoFriendsFoundMessage.text = "No friends found";
		corner.m_NoFriendsFoundMessage.gameObject.SetActive(false);
	}

	#endregion

	#region Level sections and their editing tools

	// A tile of a platform: a 128 by 64 mesh showing a sprite of a tk2d collection (an asset, shared by the
	// tiles using it).
	static void Tile(Platform platform, string collection, string spriteName, float x, float y, float z)
	{
		// The name counts the mesh renderers already under the platform, so on a platform with
		// none the first tile is Tile0 and the next Tile1.
		GameObject tile = new GameObject("Tile" + platform.GetComponentsInChildren<MeshRenderer>().Length, typeof(MeshRenderer));
		tile.transform.parent = platform.transform;
		tile.transform.localPosition = new Vector3(x, y, z);
		// The scale gives each tile its 128 by 64 size; tiles placed 128 apart in x sit edge to
		// edge.
		tile.transform.localScale = new Vector3(128, 64, 1);
		// The collection comes from a registered prefab's tk2dSpriteCollectionData. A tile can use
		// a different collection from its neighbours, as the DowntownTiles tile of the ledge does.
		tk2dSpriteCollectionData data = Engine.Prefab(collection).GetComponent<tk2dSpriteCollectionData>();
		tile.AddComponent<tk2dSprite>().SetSprite(data, data.GetSpriteIdByName(spriteName));
	}

	// A platform gathers its tiles and places its out-of-screen point on its first update.
	static Platform Platform(LevelSection section, string name, float x, float y)
	{
		// At runs while the platform is still at the top level, so the section parent below keeps
		// it at (x, y) in the world. The sections here sit at the origin, so that is also its
		// local position.
		Platform platform = At(new GameObject(name), x, y).AddComponent<Platform>();
		platform.transform.parent = section.transform;
		Wiring.Fill(platform);
		platform.m_bPopulateChildMeshes = true;
		platform.m_bCalculateOutOfScreenPoint = true;
		return platform;
	}

	static LevelSection Section(string name)
	{
		LevelSection section = new GameObject(name).AddComponent<LevelSection>();
		// The LevelSection tag lets the sections be found by tag.
		section.tag = "LevelSection";
		// The end and checkpoint markers start at the section's own position, as children of it.
		section.m_EndOfSection = new GameObject("EndOfSection");
		section.m_CheckPoint = new GameObject("CheckPoint");
		Under(section.m_EndOfSection, section.gameObject);
		Under(section.m_CheckPoint, section.gameObject);
		return section;
	}

	// Two sections of platforms, the second snapped onto the first one's end, a trigger that resets a platform,
	// the level designer's tool, and one parallax level of three backgrounds 1280 wide.
	static void LevelSectionsScene()
	{
		Initializer();
		// This scene has no UI root, so a plain camera is tagged as the main one.
		new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
		LevelSectionEdit tool = new GameObject("LevelSectionEdit").AddComponent<LevelSectionEdit>();
		// The tool starts with an empty platform list and a path to the tile collection to use.
		tool.m_PlatformList = new Platform[0];
		tool.m_PlatformSpriteMaterial = "Platforms/WoodlandTiles";
		LevelSection first = Section("Section0"), second = Section("Section1");
		// The first section names the second as the one that follows it.
		first.m_NextSectionGameObject = second.gameObject;
		Platform a = Platform(first, "Ledge", -500, -200);
		Tile(a, "Platforms/WoodlandTiles", "JungleStartLarge", 0, 0, 0);
		Tile(a, "Platforms/DowntownTiles", "UrbanMidLarge", 128, 0, 0);
		Tile(a, "Platforms/WoodlandTiles", "JungleEndLarge", 256, 0, 0);
		Tile(a, "Platforms/WoodlandTiles", "JungleGroundTile", 0, -64, 0);
		Tile(a, "Platforms/WoodlandTiles", "JungleGroundTile", 50, -64, 0);
		Tile(a, "Platforms/WoodlandTiles", "JungleGroundTile", 150, -64, 0);
		Platform b = Platform(first, "Step", 300, -100);
		Tile(b, "Platforms/WoodlandTiles", "JungleStartShort", 0, 0, -0.6f);
		Tile(b, "Platforms/WoodlandTiles", "JungleEndShort", 128, 0, 0);
		Platform c = Platform(second, "Bridge", 200, 0);
		Tile(c, "Platforms/WoodlandTiles", "BluefallStartShort", 0, 0, 0);
		Tile(c, "Platforms/WoodlandTiles", "BluefallEndShort", 128, 0, 0);
		// The trigger at x 200 holds the Step platform, so crossing it resets that platform.
		At(new GameObject("PlatformAnimationTrigger"), 200, 0).AddComponent<PlatformAnimationTrigger>().m_ListOfPlatform.Add(b.gameObject);

		BackgroundManager backgrounds = new GameObject("Backgrounds").AddComponent<BackgroundManager>();
		BgStruct level = new BgStruct();
		level.m_Level = 1;
		level.m_BgTransformList = new System.Collections.Generic.List<Transform>();
		for (int i = 0; i < 3; i++)
		{
			MovingBackground bg = Wiring.Fill(new GameObject("Background" + i).AddComponent<MovingBackground>());
			Under(bg, backgrounds.gameObject);
			// All three backgrounds share parallax level 1 and speed 200, so they move together.
			bg.m_iParallaXLevel = 1;
			bg.m_fSpeed = 200;
			// Each background ends 1280 past its own position, so the first one, moved to x -640,
			// spans -640 to 640.
			bg.m_EndOfBG.localPosition = new Vector3(1280, 0, 0);
			level.m_BgTransformList.Add(bg.transform);
		}
		At(level.m_BgTransformList[0].gameObject, -640, 0);
		// The single parallax level holds all three transforms under level number 1.
		backgrounds.m_BgLevelsList.Add(level);
	}

	#endregion

	#region Screens no script loads: the level map and the game modes

	// Two level nodes on the map, the current level's marker with its character, the out-of-energy popup
	// calling back the map.
	static void MapProgressionScene()
	{
		Transform root = UiRoot();
		Initializer();
		MapProgressionScript map = new GameObject("MapProgression").AddComponent<MapProgressionScript>();
		map.transform.parent = root;
		// The map reads the UIRoot from the root made above.
		map.m_Root = root.GetComponent<UIRoot>();
		Wiring.Fill(map);
		Button(map.m_BackButton, "Back");
		Button(map.m_CurrentLevel, "Current level");
		map.m_CurrentLevel.AddComponent<TweenPosition>().enabled = false;
		Under(new GameObject("Character", typeof(UISprite)), map.m_CurrentLevel);
		map.m_ScrollPanel.AddComponent<UIPanel>();
		map.m_ScrollPanel.AddComponent<UIScrollView>();
		// The three map parts are scaled to 1000 by 800 each.
		foreach (GameObject part in new GameObject[] { map.m_MapPart_01, map.m_MapPart_02, map.m_MapPart_03 })
			part.transform.localScale = new Vector3(1000, 800, 1);
		// AllLevels loads the Zones resource on first use, so this scene needs it.
		foreach (LevelInfo level in ZoneManager.AllLevels)
		{
			// Each node is named after the level's number text and placed at x = number times 300;
			// for example, level 3 is at x 900.
			GameObject node = At(new GameObject(level.LevelNumberStr, typeof(UISprite)), level.LevelNumber * 300, 0);
			Under(node, map.m_MapContainer.gameObject);
			// The map's button list is in the order of AllLevels, zone by zone.
			map.m_ButtonList.Add(node);
		}
		PopUp popup = map.m_PopUpWindow;
		popup.m_ListenerObject = map.gameObject;
		// The map's methods named here receive the popup's OK and Cancel.
		popup.m_sOkFunctionName = "OnOkClicked";
		popup.m_sCancelFunctionName = "OnCancelClicked";
		Popup(popup);
	}

	static void GameModeScene()
	{
		// StoreScreen already made the UI root, the initializer and the HUD bar, so the game modes
		// screen has the bar as well.
		GameModeSection modes = StoreScreen<GameModeSection>();
		Wiring.Fill(modes);
		Button(modes.m_SinglePlayerButton, "Solo");
		Button(modes.m_MultiPlayerButton, "Online");
		Button(modes.m_BackButton, "Back");
		// The popup starts hidden, but unlike Popup this leaves its buttons uncaptioned.
		modes.m_PopUpWindow.gameObject.SetActive(false);
	}

	// The onboarding pager, which no script loads: Next pages through its pictures, then goes on.
	static void TutorialScene()
	{
		Transform root = UiRoot();
		Initializer();
		Tutorial pager = new GameObject("Tutorial").AddComponent<Tutorial>();
		pager.transform.parent = root;
		pager.m_AndroidListOfTextures = new List<Material>();
		for (int page = 1; page <= 3; page++)
			pager.m_AndroidListOfTextures.Add(Resources.Load<Material>("Onboarding/Page" + page));
		Wiring.Fill(pager);
		Button(pager.m_NextButton, "Next");
		Button(pager.m_HomeButton, "Home");
	}

	#endregion

	#region The race

	// Every zone level's race map, the racers and their characters' art, and the race's prefabs.
	static void RegisterRace()
	{
		// The AI manager prefab is handed to each race map's initializer in RaceMap.
		Engine.RegisterPrefab("Managers/AIManager", delegate { return new GameObject("AIManager", typeof(AIManager)); });
		// The player and the AI racers share Racer's layout; they differ only in tag and
		// controller.
		Engine.RegisterPrefab("Characters/GenericPlayer", delegate { return Racer("GenericPlayer", "Player", typeof(PlatformerController)); });
		Engine.RegisterPrefab("Characters/GenericAIPlayer", delegate { return Racer("GenericAIPlayer", "AIPlayer", typeof(PlatformControllerBase)); });
		Engine.RegisterPrefab("Prefabs/PowerIntroPopup", PowerIntroPopupPrefab);
		Engine.RegisterPrefab("Prefabs/Missile", delegate { return new GameObject("Missile", typeof(tk2dSprite)); });
		Engine.RegisterPrefab("Prefabs/MinimapThumb", delegate { return new GameObject("Thumb", typeof(UISprite)); });
		// The Characters resource is read here while Register runs, so each character's prefabs
		// exist under their paths before any race loads.
		foreach (Character character in Util.DeSerializeFromResource<List<Character>>("Characters"))
		{
			// These locals are declared in the loop body, so each delegate keeps the atlas and
			// name of its own character.
			string atlas = character.CharacterAtlas, name = character.Name;
			// The atlas name is used twice; an atlas "X" is registered as "CharacterAtlases/X/X".
			Engine.RegisterPrefab(string.Format("CharacterAtlases/{0}/{0}", atlas), delegate { return new GameObject(atlas, typeof(tk2dSpriteCollectionData)); });
			// The library has three clips named after the character, such as "XRun", "XWin" and
			// "XLose".
			Engine.RegisterPrefab("CharacterAnimations/" + name + "SpriteAnimation", delegate { return Animations(name + "SpriteAnimation", name + "Run", name + "Win", name + "Lose").gameObject; });
		}
		// Every level's map name is registered with the same builder, so all race levels share one
		// layout.
		foreach (LevelInfo level in ZoneManager.AllLevels)
			Engine.RegisterScene(level.MapName, RaceMap);
		Engine.RegisterScene("ChallengeScene", ChallengeScene);
	}

	// What the challenge and results screens show signed in when no friend has raced their level.
	const string NoFriendsOnLevel = "None of your friends has raced this level yet";

	// The level's challenges and trophies, the friends' best times on it, Play, Back and the upgrade button.
	static void ChallengeScene()
	{
		Transform root = UiRoot();
		Initializer();
		ChallengePopupScript screen = new GameObject("ChallengeScene").AddComponent<ChallengePopupScript>();
		screen.transform.parent = root;
		screen.m_AccoutMigrationPopupPrefab = Engine.Prefab("Prefabs/AccountMigrationPopup");
		// The friend rows are made before Fill and are then moved under the friends grid it makes.
		screen.m_FriendsList = FriendRows();
		// Three challenge rows, the same count as the race HUD and the results screen.
		Wiring.FillList(screen, "m_ChallengesList", 3);
		Wiring.Fill(screen);
		foreach (FriendListItem friend in screen.m_FriendsList)
			Under(friend, screen.m_FriendsGrid);
		Button(screen.m_PlayButton, "Play");
		Button(screen.m_BackButton, "Back");
		Button(screen.m_UpgradeCharacterButton, "Upgrade");
		Under(screen.m_UpgradeCharacterSprite, screen.m_UpgradeCharacterButton);
		// The upgrade button waits hidden with an idle tween; the screen shows and moves it when
		// an upgrade applies.
		screen.m_UpgradeCharacterButton.AddComponent<TweenPosition>().enabled = false;
		screen.m_UpgradeCharacterButton.SetActive(false);
		screen.m_FacebookLoginButton.gameObject.AddComponent<BoxCollider>();
		// The same sentence as the results screen, from the shared constant.
		screen.m_NoFriendsLabel.text = NoFriendsOnLevel;
		Popup(screen.m_Popup);
	}

	static tk2dSpriteAnimation Animations(string name, params string[] clips)
	{
		tk2dSpriteAnimation library = new GameObject(name).AddComponent<tk2dSpriteAnimation>();
		library.clips = new tk2dSpriteAnimationClip[clips.Length];
		for (int i = 0; i < clips.Length; i++)
		{
			library.clips[i] = new tk2dSpriteAnimationClip();
			library.clips[i].name = clips[i];
			// Only the first clip loops; the others play once. For Run, Win and Lose, Run repeats
			// while Win and Lose stop on their last frame.
			library.clips[i].wrapMode = i > 0 ? tk2dSpriteAnimationClip.WrapMode.Once : tk2dSpriteAnimationClip.WrapMode.Loop;
		}
		return library;
	}

	// A racer whose position is its feet, with the camera's follow point ahead of it and two trails.
	static GameObject Racer(string name, string tag, Type controller)
	{
		// The controller type is passed in, so the player and the AI racers get different
		// controllers on the same layout.
		GameObject go = Body(new GameObject(name, typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(AnimationControl), controller), tag, 60, 80);
		// The 80-high box centred at y 40 spans y 0 to 80, so the racer's position is the bottom
		// of its box, its feet.
		go.GetComponent<BoxCollider>().center = new Vector3(0, 40, 0);
		PlayerController player = go.AddComponent<PlayerController>();
		player.m_TrailObjectArray = new PlayerTrail[2];
		for (int i = 0; i < player.m_TrailObjectArray.Length; i++)
		{
			GameObject trail = new GameObject("Trail" + i, typeof(tk2dSprite));
			Under(trail, go);
			player.m_TrailObjectArray[i] = trail.AddComponent<PlayerTrail>();
			// Each trail follows the racer's own animator.
			player.m_TrailObjectArray[i].m_ParentSprite = go.GetComponent<tk2dSpriteAnimator>();
		}
		GameObject follow = new GameObject("FollowTransform");
		Under(follow, go);
		// The follow point is 250 ahead and 100 above the feet; a child, it moves with the racer.
		follow.transform.localPosition = new Vector3(250, 100, 0);
		return go;
	}

	static GameObject PowerIntroPopupPrefab()
	{
		PowerIntroPopup popup = new GameObject("PowerIntroPopup", typeof(UIPanel)).AddComponent<PowerIntroPopup>();
		// The popup holds two power entries.
		Wiring.FillList(popup, "m_Powers", 2);
		Wiring.Fill(popup);
		Button(popup.m_BreatButton, "Great!");
		return popup.gameObject;
	}

	// A level object at (x, y) meeting the racers through a trigger of the given size.
	static T Thing<T>(string name, float x, float y, float width, float height) where T : Component
	{
		// Things carry no rigidbody; they meet the racers through the racers' kinematic ones.
		GameObject go = At(new GameObject(name), x, y);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 100);
		box.isTrigger = true;
		return go.AddComponent<T>();
	}

	// A platform from x0 to x1 whose top is at y, on the ground layer.
	static void Ground(float x0, float x1, float top)
	{
		// The 20-high box is centred 10 below the top, so it spans top - 20 to top. For example,
		// Ground(500, 1000, 40) is 500 wide, centred at x 750 and y 30, with its top at 40.
		GameObject go = At(new GameObject("Platform", typeof(Platform)), (x0 + x1) / 2, top - 10);
		// The racers' controllers can tell walkable platforms by this layer.
		go.layer = LayerMask.NameToLayer("Ground");
		go.AddComponent<BoxCollider>().size = new Vector3(x1 - x0, 20, 100);
	}

	static void Pause(HUDManager hud, GameObject button, string caption)
	{
		Button(button, caption);
		// Pause menu buttons hide and show with the pause menu.
		Under(button, hud.m_PauseMenu);
	}

	static HUDManager Hud()
	{
		// The race HUD has its own root and camera, apart from the race's main camera.
		GameObject root = new GameObject("UI Root", typeof(UIRoot));
		root.layer = LayerMask.NameToLayer("HUD");
		GameObject cam = new GameObject("HUDCamera", typeof(Camera), typeof(UICamera));
		// The mask keeps only the HUD layer: 1 shifted by the layer's number, so this camera draws
		// nothing from the race's layers.
		cam.GetComponent<Camera>().cullingMask = 1 << root.layer;
		Under(cam, root);
		HUDManager hud = new GameObject("HUD").AddComponent<HUDManager>();
		hud.gameObject.layer = root.layer;
		Under(hud, root);
		hud.m_energyBar = new GameObject("m_energyBar").AddComponent<EnergyBarScript>();
		Under(hud.m_energyBar, hud.gameObject);
		// The race HUD has the same number of energy points as the menu bar.
		Wiring.FillList(hud.m_energyBar, "m_EnergyPointsList", PlayerProfile.MaxEnergyPoints);
		Wiring.Fill(hud.m_energyBar);
		// An energy point drops and fades; once dropped, the race starts over.
		foreach (GameObject point in hud.m_energyBar.m_EnergyPointsList)
		{
			point.AddComponent<UISprite>().spriteName = "energy";
			// The drop reuses Slide's disabled tween; its end sends RestartRace to the HUD object.
			TweenPosition drop = Slide(point, hud.gameObject);
			drop.callWhenFinished = "RestartRace";
			point.AddComponent<TweenAlpha>().enabled = false;
		}
		Wiring.FillList(hud, "m_ChallengesList", 3);
		Wiring.Fill(hud);
		// Console messages stay on screen for 3 seconds.
		hud.m_fConsoleWindowDisplayTime = 3f;
		Button(hud.m_PauseButton, "Pause");
		Button(hud.m_JumpButton.gameObject, "Jump");
		Pause(hud, hud.m_HomeButton, "Home");
		Pause(hud, hud.m_ReplayButton, "Replay");
		hud.m_ReplayButton.AddComponent<UIPanel>();
		Pause(hud, hud.m_ResumeButton, "Resume");
		// The energy bar and the challenge rows are moved under the pause menu, so they show only
		// while it is active.
		Under(hud.m_energyBar, hud.m_PauseMenu);
		foreach (UIChallengeItem row in hud.m_ChallengesList)
			Under(row, hud.m_PauseMenu);
		// The pause menu starts hidden; the pause button brings it up.
		hud.m_PauseMenu.SetActive(false);
		// The count down: each number grows in, and its end shows the next one.
		hud.m_CounterSprite.AddComponent<UISprite>();
		TweenScale count = hud.m_CounterSprite.AddComponent<TweenScale>();
		// Each number grows over 0.6 seconds.
		count.duration = 0.6f;
		count.enabled = false;
		hud.m_CounterSprite.SetActive(false);
		// A power's icon slides in, then pulses.
		foreach (GameObject icon in new GameObject[] { hud.m_SpeedPower, hud.m_EggPower, hud.m_PortalPower, hud.m_ShieldPower, hud.m_IcePower, hud.m_TrapPower })
		{
			icon.AddComponent<UISprite>();
			// The slide-in reports PowerAnimationDone to the HUD, which can then start the pulse.
			Slide(icon, hud.gameObject).callWhenFinished = "PowerAnimationDone";
			TweenScale pulse = icon.AddComponent<TweenScale>();
			// PingPong makes the pulse grow and shrink back in turn, for as long as it is enabled.
			pulse.style = UITweener.Style.PingPong;
			pulse.enabled = false;
			icon.SetActive(false);
		}
		hud.m_PowerFrame.AddComponent<TweenAlpha>().enabled = false;
		Popup(hud.m_PopUpWindow);
		Label(hud.m_JumpTutorial, "Tap to jump");
		Label(hud.m_PowerTutorial, "Pick up a power");
		// Both tutorial hints start hidden.
		hud.m_JumpTutorial.SetActive(false);
		hud.m_PowerTutorial.SetActive(false);
		return hud;
	}

	// A race map: the start places with the player standing on the last, the ground and two raised
	// platforms, the level's objects, and the spaceship at the end; the race HUD with its minimap.
	static void RaceMap()
	{
		// Only race maps give their initializer the AI manager prefab.
		Set(Initializer(), "m_AiManagerPrefab", Engine.Prefab("Managers/AIManager"));
		LevelSpawnPoint[] places = new LevelSpawnPoint[4];
		for (int i = 0; i < places.Length; i++)
		{
			// The start places run leftward from the origin: places 0 to 3 sit at x 0, -80, -160
			// and -240.
			places[i] = At(new GameObject("LevelSpawnPoint" + i), -80 * i, 0).AddComponent<LevelSpawnPoint>();
			places[i].m_iStartingPosition = i;
		}
		// Place 3 is marked taken because the player is put on it here, so other racers use the
		// remaining places.
		places[3].m_bIsOccupied = true;
		// The player copy is placed at x -240, the last place.
		GameObject player = (GameObject)UnityEngine.Object.Instantiate(Engine.Prefab("Characters/GenericPlayer"), places[3].transform.position, Quaternion.identity);
		player.name = "Player";
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(tk2dCamera), typeof(AudioSource));
		cam.tag = "MainCamera";
		// The camera remembers the player's start place as its last spawn point.
		cam.AddComponent<CameraControl>().m_LastSpawnPoint = places[3].gameObject;
		new GameObject("GameTimer", typeof(GameTimer));
		// The sky keeps its distance from the camera, which follows the player and outlives it.
		At(new GameObject("Sky", typeof(Sky)), 0, 500).AddComponent<SkyControl>().m_Player = cam.transform;

		// The track's ground runs from -400 to 3600 in three pieces, all with their tops at 0.
		Ground(-400, 1300, 0);
		Ground(1300, 2400, 0);
		Ground(2400, 3600, 0);
		// Two raised platforms, from 500 to 1000 and from 1800 to 2000, each with its top at 40.
		Ground(500, 1000, 40);
		Ground(1800, 2000, 40);
		Star(450, 40);
		Thing<SpeedBoost>("SpeedBoost", 750, 100, 100, 20);
		PowerUps power = Thing<PowerUps>("PowerUp", 1000, 40, 40, 40);
		power.gameObject.AddComponent<tk2dSprite>();
		// The power-up's animation loops PickUp and plays PickUpCollection once.
		power.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Animations("PowerUpAnimation", "PickUp", "PickUpCollection");
		// The assignment's value is the new SFX object, so one line both stores it in the power-up
		// and parents it there.
		Under(power.m_SFX = new GameObject("SFX", typeof(ParticleSystem)), power.gameObject);
		Thing<LvSectionCheckpoint>("Checkpoint", 1100, 40, 10, 10);
		// Pads push with their own forces: the jump pad with 600, the jumper at 2300 with 700.
		Thing<JumpTrigger>("JumpPad", 1300, 5, 60, 10).m_fForceFeedBack = 600f;
		At(new GameObject("JumpDecisionPoint"), 1750, 0).AddComponent<JumpDecisionPoint>().m_fDecisionMakingDistance = 50f;
		Star(1900, 100);
		// The trigger is 1000 tall, so a racer at any height crosses it. It is the only thing here
		// with its own rigidbody, kinematic.
		Thing<PlatformAnimationTrigger>("PlatformAnimationTrigger", 2100, 0, 200, 1000).gameObject.AddComponent<Rigidbody>().isKinematic = true;
		ShootUp jumper = Thing<ShootUp>("Jumper", 2300, 5, 60, 10);
		jumper.m_fShootForce = 700f;
		jumper.gameObject.AddComponent<AudioSource>();
		jumper.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Animations("JumperAnimation", "Jump");
		Thing<LvSectionCheckpoint>("Checkpoint", 2500, 40, 10, 10);
		MissileLauncher launcher = At(new GameObject("MissileLauncher"), 2700, 70).AddComponent<MissileLauncher>();
		// A half turn about the vertical axis makes its local +x point toward the start, at -x in
		// the world.
		launcher.transform.rotation = Quaternion.Euler(0, 180, 0);
		launcher.m_Missile = Engine.Prefab("Prefabs/Missile");
		launcher.m_fInitialDelay = 0.5f;
		SpaceShip ship = Thing<SpaceShip>("SpaceShip", 3000, 100, 100, 200);
		// The hover clip loops; opening and closing the hood each play once.
		ship.gameObject.AddComponent<tk2dSpriteAnimator>().Library = Animations("SpaceShipAnimation", "SpaceShipHover", "SpaceShipHoodOpen", "SpaceShipHoodClose");
		ship.m_TakeOffTime = 1f;

		HUDManager hud = Hud();
		Minimap minimap = new GameObject("Minimap", typeof(UISlider)).AddComponent<Minimap>();
		Under(minimap, hud.gameObject);
		minimap.m_ThumbSpritePrefab = Engine.Prefab("Prefabs/MinimapThumb");
		// The minimap measures each racer's progress toward the spaceship.
		minimap.m_WinningPoint = ship.transform;
		Wiring.Fill(minimap);
	}

	static void Star(float x, float y)
	{
		Stars star = Thing<Stars>("Star", x, y, 30, 30);
		star.gameObject.AddComponent<tk2dSprite>();
		StarAnimation fly = star.gameObject.AddComponent<StarAnimation>();
		fly.m_fEffectSpeed = 5f;
		// The target is worked out from Screen.height when the scene is built, 50 below the top
		// and 100 from the left edge.
		fly.m_vTargetScreenPosition = new Vector3(100, Screen.height - 50, 0);
	}

	#endregion

	#region The results

	// A label whose text pops: its scale tween waits to be played.
	static TweenScale Pop(Component label)
	{
		TweenScale tween = label.gameObject.AddComponent<TweenScale>();
		// The text grows to 1.5 times its size in x and y over half a second, once a script plays
		// the tween.
		tween.to = new Vector3(1.5f, 1.5f, 1);
		tween.duration = 0.5f;
		tween.enabled = false;
		return tween;
	}

	// The podium's four places with the racers' names, the trophies per place, the race's challenges,
	// coins, trophies and time, the friends' times, the buttons (those of the bottom bar hide with it), the
	// coins' details and low-energy popups, the tips, and the rewards popup over the screen.
	static void WinningScreen()
	{
		Transform root = UiRoot();
		Initializer();
		MenuScript menu = new GameObject("WinningScreen", typeof(AudioSource)).AddComponent<MenuScript>();
		menu.transform.parent = root;
		menu.m_WinSound = Resources.Load<AudioClip>("Sounds/Win");
		menu.m_RunnerUp = Resources.Load<AudioClip>("Sounds/RunnerUp");
		menu.m_LoseSound = Resources.Load<AudioClip>("Sounds/Lose");
		menu.m_CoinCounting = Resources.Load<AudioClip>("Sounds/CoinCounting");
		// Four podium sprites and four name labels, one of each for each of the four racers.
		Wiring.FillList(menu, "m_PlayersAnimatedSprite", 4);
		Wiring.FillList(menu, "m_PlayerNames", 4);
		Wiring.FillList(menu, "m_ChallengesList", 3);
		menu.m_FriendsList = FriendRows();
		Wiring.Fill(menu);
		menu.m_NoFriendsLabel.text = NoFriendsOnLevel;
		for (int i = 0; i < 4; i++)
			Under(menu.m_PlayerNames[i], menu.m_PlayersAnimatedSprite[i].gameObject);
		foreach (FriendListItem friend in menu.m_FriendsList)
			Under(friend, menu.m_FriendsGrid);
		Button(menu.m_PlayAgainButton, "Play again");
		Button(menu.m_PlayNextButton, "Next");
		Button(menu.m_MultiplayerReplayButton, "Replay");
		Button(menu.m_CoinsDetailsButton, "Coins");
		// These four buttons sit under the bottom bar, so hiding the bar hides them all.
		foreach (GameObject button in new GameObject[] { menu.m_PlayAgainButton, menu.m_PlayNextButton, menu.m_MultiplayerReplayButton, menu.m_CoinsDetailsButton })
			Under(button, menu.m_BottomCenter);
		Button(menu.m_RateUsButton, "Rate us");
		Button(menu.m_EveryplaysButton, "Share video");
		Button(menu.m_EmailShareButton, "Email");
		Button(menu.m_FacebookShareButton, "Facebook");
		// The multiplayer results messages, the win or lose line and the score show together under
		// one group.
		foreach (Component message in new Component[] { menu.m_Message1, menu.m_Message2, menu.m_Message3, menu.m_WinLose, menu.m_Score })
			Under(message, menu.m_MultiplayerResults);
		Pop(menu.m_TotalTrophiesLabel);
		// Only the coins pop reports its end, to the results script.
		Pop(menu.m_TotalCoinsLabel).eventReceiver = menu.gameObject;
		Pop(menu.m_TimeTaken);
		// The coins breakdown lines show only inside the coins popup, which starts hidden.
		foreach (Component detail in new Component[] { menu.m_CoinsPowerCollected, menu.m_CoinsEarlyCompletion, menu.m_CoinsOpponentHit, menu.m_CoinsHitsByOpponent, menu.m_CoinsDeaths })
			Under(detail, menu.m_CoinsPopup);
		Button(menu.m_CoinsPopupOkButton, "OK");
		Under(menu.m_CoinsPopupOkButton, menu.m_CoinsPopup);
		menu.m_CoinsPopup.SetActive(false);
		Label(menu.m_LowEnergyPopup, "You are out of energy");
		Button(menu.m_LowEnergyOkButton, "OK");
		Under(menu.m_LowEnergyOkButton, menu.m_LowEnergyPopup);
		menu.m_LowEnergyPopup.SetActive(false);
		menu.m_PopUpWindow.gameObject.SetActive(false);

		MessageDisplay tips = new GameObject("MessageDisplay").AddComponent<MessageDisplay>();
		tips.transform.parent = root;
		// The tips switch every 5 seconds between the two messages.
		tips.m_MessageChangeInterval = 5f;
		tips.m_sMesseges = new string[] { "Finish in the top three to win trophies", "Complete challenges to earn coins, gems and trophies" };
		Wiring.Fill(tips);

		GameOverRewardsPopup rewards = new GameObject("GameOverRewardsPopup").AddComponent<GameOverRewardsPopup>();
		// The rewards popup is a child of the results script's object, so it covers that screen.
		Under(rewards, menu.gameObject);
		// The challenges are listed behind it: a challenge's message and its fresh completion read only once.
		rewards.m_ChallengesList = new List<UIChallengeItem>();
		Wiring.Fill(rewards);
		Button(rewards.m_BackButton, "Back");
	}

	#endregion

	#region The dragon race

	/// <summary>
	/// The finish line is at x 3000 and the first-place marker 400 past it.
	/// </summary>
	const float DragonTrackLength = 3000f;

	// A racing dragon: its sprite, the booster flame, and the part that meets the finish line.
	static GameObject DragonPrefab(string path)
	{
		// The sprite name comes from the path: "FireSpinePrefab" becomes "Fire_dragon" and then
		// "fire_dragon".
		GameObject go = Sprite(path, path.Replace("SpinePrefab", "_dragon").ToLowerInvariant());
		PlayerScript racer = go.AddComponent<PlayerScript>();
		racer.Booster = new GameObject("Booster", typeof(MeshRenderer));
		Under(racer.Booster, go);
		GameObject hit = new GameObject("Hit");
		// The finish line's trigger meets this 100 by 80 box.
		hit.AddComponent<BoxCollider>().size = new Vector3(100, 80, 100);
		Under(hit, go);
		return go;
	}

	static void MainScene()
	{
		Transform root = UiRoot();
		Initializer();
		Camera guiCamera = root.GetComponentInChildren<Camera>();
		// Untagging the UI camera lets the race camera below be Camera.main, so the host's tap
		// projects objects through the race camera, not the one drawing the UI.
		guiCamera.tag = "Untagged";
		GameObject raceCamera = new GameObject("Main Camera", typeof(Camera), typeof(CameraFollow));
		raceCamera.tag = "MainCamera";
		raceCamera.transform.position = new Vector3(0, 0, -100);

		GUIManager gui = new GameObject("GUIManager").AddComponent<GUIManager>();
		gui.transform.parent = root;
		// The GUI manager keeps the UI camera by reference, since Camera.main no longer returns
		// it.
		gui.GUICamera = guiCamera;
		Wiring.Fill(gui);
		Under(gui.m_GameLabel, gui.m_GamePanel);
		Under(gui.m_PositionLabel, gui.m_GamePanel);
		Under(gui.m_TutorialBoard, gui.m_TutorialPanel);
		Label(gui.m_TutorialBoard, "Tap to start, then tap to boost your dragon!");
		Under(gui.m_WizardLabel, gui.m_WizardPanel);
		Label(gui.m_FinalPanel, "Race more dragons in the full game!");
		Button(gui.m_CloseButton, "Close");
		Under(gui.m_CloseButton, gui.m_FinalPanel);
		// The tutorial, wizard and final panels all start hidden.
		foreach (GameObject panel in new GameObject[] { gui.m_TutorialPanel, gui.m_WizardPanel, gui.m_FinalPanel })
			panel.SetActive(false);

		GameControllerScript game = new GameObject("GameController").AddComponent<GameControllerScript>();
		// Opponents starts as an empty list.
		game.Opponents = new List<GameObject>();
		game.FireworksPrefab = Engine.Prefab("Prefabs/Fireworks");
		game.ShouldAllowBoost = true;
		// Opponents start above and below the player's line: at y 150, -150 and 300.
		game.Opponent1GameStartPosition = new Vector3(0, 150, 0);
		game.Opponent2GameStartPosition = new Vector3(0, -150, 0);
		game.Opponent4GameStartPosition = new Vector3(0, 300, 0);
		game.CountDownThree = Resources.Load<AudioClip>("Sounds/CountDownThree");
		game.CountDownTwo = Resources.Load<AudioClip>("Sounds/CountDownTwo");
		game.CountDownOne = Resources.Load<AudioClip>("Sounds/CountDownOne");
		game.CountDownGo = Resources.Load<AudioClip>("Sounds/CountDownGo");
		game.BoostEffectClip = Resources.Load<AudioClip>("Sounds/BoostEffect");
		Wiring.Fill(game);
		game.RacePositionManager.AddComponent<RacePositionManager>();
		At(game.FirstPlace, DragonTrackLength + 400, 0);
		// The chest grows from nothing on the dark background; the reward shows when it opens.
		game.TreasureChest.AddComponent<UISprite>().spriteName = "chest_01";
		// A scale of zero makes the chest invisible until something scales it up.
		game.TreasureChest.transform.localScale = Vector3.zero;
		game.RewardEffect.AddComponent<UISprite>().spriteName = "coins";
		game.RewardEffect.SetActive(false);
		Under(game.TreasureChest, game.BlackBG);
		Under(game.RewardEffect, game.BlackBG);

		// A 20-wide, 1000-high trigger tagged "FinishLine" across the track at x 3000.
		GameObject finish = At(Body(new GameObject("FinishLine"), "FinishLine", 20, 1000), DragonTrackLength, 0);
		finish.AddComponent<GameFinishLineScript>();
	}

	#endregion

	#region The stores

	// A store screen (or the game modes') under the UI root, with its HUD bar.
	static T StoreScreen<T>(params System.Type[] components) where T : MonoBehaviour
	{
		Transform root = UiRoot();
		Initializer();
		// Components passed in are on the object before the store script is added, so an
		// AudioSource is already there when the script wakes up. The object is named after the
		// script type, for example "StoreFrontScene".
		T store = new GameObject(typeof(T).Name, components).AddComponent<T>();
		store.transform.parent = root;
		// Set fills m_Hud whether it is public or [SerializeField]. The HUD bar goes under the
		// root, beside the store rather than under it.
		Set(store, "m_Hud", HudBar(root));
		return store;
	}

	static void StoreFrontScene()
	{
		StoreFrontScene store = StoreScreen<StoreFrontScene>();
		Wiring.Fill(store);
		Button(store.m_CharactersButton, "Characters");
		Button(store.m_ResourcesButton, "Resources");
		Button(store.m_BackButton, "Back");
	}

	// The popup of the stores: OK carries the text (or price) and the currency icon; hidden at start.
	// A popup with OK and Cancel, hidden until shown.
	static void Popup(PopUp popup)
	{
		Button(popup.m_OkButton, "OK");
		Button(popup.m_CancelButton, "Cancel");
		popup.gameObject.SetActive(false);
	}

	static void StorePopup(PopUp popup)
	{
		// OK here has a collider but no caption; the text and icon moved under it show the price
		// or message instead.
		popup.m_OkButton.AddComponent<BoxCollider>().size = new Vector3(200, 80, 1);
		Under(popup.m_ButtonText, popup.m_OkButton);
		Under(popup.m_ButtonIcon, popup.m_OkButton);
		Button(popup.m_CancelButton, "Cancel");
		popup.gameObject.SetActive(false);
	}

	// A row of the scrolling list: a tap on it reaches the list's handler.
	static void ListItem(GameObject go)
	{
		go.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
		// The flag lets the row pass a tap on it to the list's handler.
		go.AddComponent<JuneDragablePanelContent>().m_bAddUIEventListener = true;
	}

	// The scrolling list's grid is the scene's grid.
	static void DragablePanel(JuneDragablePanel panel, UIGrid grid)
	{
		// The panel scrolls the scene's own grid, which moves under it.
		panel.m_MainGrid = grid.transform;
		Under(grid, panel.gameObject);
	}

	static GameObject MyCharacterPrefab()
	{
		StoreUIMyCharacter card = new GameObject("MyCharacter").AddComponent<StoreUIMyCharacter>();
		Wiring.Fill(card);
		ListItem(card.gameObject);
		// The card can centre the list on itself.
		card.gameObject.AddComponent<CenterOnObject>();
		Under(card.m_StatusButtonBG, card.m_StatusButton);
		Under(card.m_StatusLabel, card.m_StatusButton);
		return card.gameObject;
	}

	static void StoreMyCharactersScene()
	{
		StoreMyCharactersScene store = StoreScreen<StoreMyCharactersScene>();
		store.m_MyCharacterPrefab = Engine.Prefab("Prefabs/Store/MyCharacter");
		store.m_CharacterPurchaseSound = Resources.Load<AudioClip>("Sounds/CharacterPurchase");
		StoreUICharacterDetails details = new GameObject("CharacterDetails").AddComponent<StoreUICharacterDetails>();
		Under(details, store.gameObject);
		store.m_CharacterDetails = details;
		// Six level stars, each with an idle scale tween.
		Wiring.FillList(details, "m_CharacterLevels", 6);
		foreach (UISprite star in details.m_CharacterLevels)
			star.gameObject.AddComponent<TweenScale>().enabled = false;
		// Three attributes, each with a five-step progress bar.
		foreach (string name in new string[] { "Speed", "Power", "Resilience" })
		{
			StoreUICharacterAttribute attribute = new GameObject(name).AddComponent<StoreUICharacterAttribute>();
			Under(attribute, details.gameObject);
			attribute.m_sAttributeName = name;
			Wiring.FillList(attribute, "m_ProgressBarList", 5);
		}
		Wiring.Fill(store);
		// These links read store fields made by the Fill just above, so they must come after it,
		// and before the details' own Fill.
		details.m_Target = store.gameObject;
		details.m_SelectButton = store.m_SelectButton;
		Wiring.Fill(details);
		Under(store.m_SelectButton, details.gameObject);
		Button(store.m_SelectButton, "Select");
		// The price button starts without a caption; the details script writes the price.
		Button(details.m_PriceButton, string.Empty);
		Button(store.m_BackButton, "Back");
		store.m_BackgroundTexture.AddComponent<UISprite>().spriteName = "store_bg";
		Under(store.m_ClippedPanel, store.m_MyCharactersSection);
		// The characters panel sits inside the clipped panel, under the characters section.
		Under(store.m_CharactersDragablePanel, store.m_ClippedPanel.gameObject);
		DragablePanel(store.m_CharactersDragablePanel, store.m_CharactersGrid);
		store.m_Particles.SetActive(false);
		StorePopup(store.m_Popup);
	}

	static GameObject InAppItemPrefab()
	{
		StoreUIInAppItemDetails item = new GameObject("InAppItem").AddComponent<StoreUIInAppItemDetails>();
		Wiring.Fill(item);
		ListItem(item.gameObject);
		return item.gameObject;
	}

	static void StoreInAppItemsScene()
	{
		// The in-app store needs an AudioSource for its purchase sound, so it is passed to
		// StoreScreen.
		StoreInAppItemsScene store = StoreScreen<StoreInAppItemsScene>(typeof(AudioSource));
		store.m_InAppItemPrefab = Engine.Prefab("Prefabs/Store/InAppItem");
		store.m_InAppSound = Resources.Load<AudioClip>("Sounds/InAppPurchase");
		Wiring.Fill(store);
		Button(store.m_BackButton, "Back");
		store.m_BackgroundTexture.AddComponent<UISprite>().spriteName = "store_bg";
		Under(store.m_ItemsDragablePanel, store.m_ClippedPanel.gameObject);
		DragablePanel(store.m_ItemsDragablePanel, store.m_ItemsGrid);
		// The success message, the item icon and the OK button show only in the success popup,
		// which starts hidden.
		foreach (Component part in new Component[] { store.m_SuccessMessageLabel, store.m_PurchasedItemIcon })
			Under(part, store.m_PurchaseSuccessPopup);
		Under(store.m_SuccessPopupButton, store.m_PurchaseSuccessPopup);
		Button(store.m_SuccessPopupButton, "OK");
		store.m_PurchaseSuccessPopup.SetActive(false);
		StorePopup(store.m_Popup);
	}

	#endregion

	#region The world map

	static void ZoneSelectionScene()
	{
		Transform root = UiRoot();
		// The map's sounds play through an AudioSource on the UI root.
		root.gameObject.AddComponent<AudioSource>();
		Initializer();
		ZoneSelectionScene map = new GameObject("ZoneSelectionScene").AddComponent<ZoneSelectionScene>();
		map.transform.parent = root;
		// Here the HUD bar goes under the map, not the root, so it moves and hides with the map.
		map.m_hud = HudBar(map.transform);
		map.m_hud.m_AddButton.AddComponent<TweenScale>().enabled = false;
		// The scene's own low-energy popup waits hidden until a replay finds no energy.
		GameObject lowEnergy = new GameObject("m_LowEnergyPopup");
		// The object is inactive before its script is added, so Unity delays the script's Awake
		// and OnEnable until the popup is first activated.
		lowEnergy.SetActive(false);
		lowEnergy.transform.parent = map.transform;
		map.m_LowEnergyPopup = EnergyPopup(lowEnergy);
		map.m_LowEnergyPopup.m_Target = map.gameObject;
		map.m_FriendsGiftPopup = Engine.Prefab("Prefabs/FriendsGiftPopup");
		map.m_UnlockZoneSound = Resources.Load<AudioClip>("Sounds/UnlockZone");
		map.m_UnlockWithGemsSound = Resources.Load<AudioClip>("Sounds/UnlockWithGems");
		// The zone pages and radio buttons are sized to the number of zones in the Zones resource,
		// one each per zone.
		int zones = ZoneManager.AllZones.Count;
		Wiring.FillList(map, "m_ZonesList", zones);
		Wiring.FillList(map, "m_RadioButtons", zones);
		Wiring.Fill(map);
		// The background is scaled to the screen size as it was when the scene was built.
		map.m_BackgroundTexture.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		map.m_MainGrid.AddComponent<UIGrid>();
		// The grid holds the zone pages and centres on one of them.
		map.m_MainGrid.AddComponent<UICenterOnChild>();
		Under(map.m_MainGrid, map.m_DragablePanel.gameObject);
		for (int i = 0; i < zones; i++)
			Zone(map, map.m_ZonesList[i], ZoneManager.AllZones[i]);
		Button(map.m_BackButton, "Back");
		Button(map.m_NextButton, "Next");
		Button(map.m_PrevButton, "Prev");
		Button(map.m_EnergyButton, "Energy");
		Button(map.m_OfferButton, "Offer");
		Button(map.m_LeaderboardButton, "1");
		Label(map.m_ChangeCharacterMessage, "Try a stronger character!");
		map.m_ChangeCharacterMessage.SetActive(false);
		Button(map.m_RaceLockPopupCloseButton, "Close");
		Button(map.m_UnlockRaceButton, "Unlock");
		foreach (Component part in new Component[] { map.m_RaceLockPopupCloseButton.transform, map.m_UnlockRaceButton.transform, map.m_UnlockRaceGemsCount, map.m_UnlockRaceGemsText })
			Under(part, map.m_RaceLockedPopup);
		map.m_RaceLockedPopup.SetActive(false);
		Popup(map.m_Popup);
	}

	// A zone page: its island, a button for each of its levels (named after the level) and its lock popup.
	static void Zone(ZoneSelectionScene map, GameObject page, ZoneInfo zone)
	{
		Under(page, map.m_MainGrid);
		// A page takes taps through its collider.
		page.AddComponent<BoxCollider>();
		Under(new GameObject("Island", typeof(UITexture)), page);
		foreach (LevelInfo level in zone.Levels)
		{
			// Each level's checkpoint is named "Level" and its number, such as "Level4", so the
			// host can tap it by that name.
			LevelCheckPoint checkpoint = new GameObject("Level" + level.LevelNumber).AddComponent<LevelCheckPoint>();
			Under(checkpoint, page);
			checkpoint.m_Target = map.gameObject;
			Wiring.Fill(checkpoint);
			checkpoint.gameObject.AddComponent<BoxCollider>();
			// Each checkpoint has a lock icon under it; the checkpoint's script decides whether it
			// shows.
			checkpoint.m_LockIcon.AddComponent<UISprite>().spriteName = "lock";
		}
		WorldLockPopupScript popup = new GameObject("LockPopup").AddComponent<WorldLockPopupScript>();
		Under(popup, page);
		popup.m_Target = map.gameObject;
		// The popup knows its own zone page and reports to the map.
		popup.m_ZoneGameObject = page;
		Wiring.FillList(popup, "m_FriendsList", 3);
		Wiring.Fill(popup);
		// The finish button starts with the caption "0"; the popup writes the gem count there.
		Button(popup.m_FinishButton, "0");
		popup.m_FinishButton.AddComponent<UISprite>().spriteName = "button_gems";
		popup.m_TrophyIcon.AddComponent<UISprite>().spriteName = "popup_trophy";
		popup.m_FacebookLoginButton.gameObject.AddComponent<BoxCollider>();
		foreach (GameObject friend in popup.m_FriendsList)
		{
			// Each of the three friend slots shows a downloaded picture and sits in the popup's
			// friends grid.
			Picture(friend);
			Under(friend, popup.m_FriendsGrid);
		}
		// Unlock-now starts hidden.
		popup.m_UnlockNow.gameObject.SetActive(false);
	}

	// The low-energy popup's parts, on the scene's popup and on the prefab.
	static EnergyPopupScript EnergyPopup(GameObject go)
	{
		// The same parts are built on the map's own popup and on the prefab.
		EnergyPopupScript popup = Wiring.Fill(go.AddComponent<EnergyPopupScript>());
		Button(popup.m_AskFriendButton, "Ask friends");
		Button(popup.m_RefillButton, "Refill");
		popup.m_RefillButton.AddComponent<UISprite>().spriteName = "button_gems";
		// The gem count and the refill-now text sit on the refill button.
		Under(popup.m_GemsCount, popup.m_RefillButton);
		Under(popup.m_RefillNow, popup.m_RefillButton);
		Button(popup.m_CloseButton, "Close");
		popup.m_ProgressBar.AddComponent<UISlider>();
		popup.m_PopupShadow.SetActive(false);
		return popup;
	}

	static GameObject LowEnergyPopupPrefab()
	{
		GameObject go = new GameObject("LowEnergyPopup", typeof(UIPanel));
		EnergyPopup(go);
		return go;
	}

	// The popup's own slots: a slot for each of the first five days, with its reward; then the box.
	static GameObject DailyAwardsPopupPrefab()
	{
		DailyRewardsPopupScript popup = new GameObject("DailyAwardsPopup").AddComponent<DailyRewardsPopupScript>();
		// Five slots, one for each of the first five days.
		Wiring.FillList(popup, "m_RewardsList", 5);
		Wiring.Fill(popup);
		for (int i = 0; i < 5; i++)
		{
			DailyRewardItem slot = popup.m_RewardsList[i];
			// Slot i is day i + 1, so the first slot is day 1.
			slot.m_RewardId = i + 1;
			slot.gameObject.AddComponent<UIPanel>();
			slot.m_Day.text = "Day " + (i + 1);
			DailyReward reward = DailyRewardManager.GetDailyRewardForDay(i + 1);
			// The amount shows as the value followed by the type, read for that day from
			// DailyRewardManager.
			slot.m_RewardAmount.text = reward.AwardValue + " " + reward.AwardType;
			slot.m_Collect.text = "Collect";
			slot.m_Collect.gameObject.SetActive(false);
			slot.m_RewardButton.AddComponent<UIImageButton>();
			Button(slot.m_RewardButton, "Day " + (i + 1));
			// The day buttons start with their colliders off, so the host's tap reports that they
			// do not take the touch until the popup turns one on.
			slot.m_RewardButton.GetComponent<BoxCollider>().enabled = false;
			slot.m_RewardButton.AddComponent<TweenScale>().enabled = false;
		}
		popup.m_MysteryBox.AddComponent<BoxCollider>();
		popup.m_MysteryBox.AddComponent<TweenScale>().enabled = false;
		popup.m_MysteryBox.AddComponent<TweenAlpha>().enabled = false;
		// The mystery reward section and the particle effect both start hidden.
		popup.m_MysteryRewardSection.SetActive(false);
		popup.m_RewardParticle.gameObject.AddComponent<MeshRenderer>();
		popup.m_RewardParticle.gameObject.SetActive(false);
		return popup.gameObject;
	}

	static GameObject CoinsRewardPopupPrefab()
	{
		CoinsAwardPopup popup = new GameObject("CoinsRewardPopup", typeof(UIPanel)).AddComponent<CoinsAwardPopup>();
		Wiring.Fill(popup);
		Button(popup.m_AwardButton, "Collect");
		// The particle effect stays hidden until the popup plays it.
		popup.m_RewardParticle.gameObject.SetActive(false);
		return popup.gameObject;
	}

	static GameObject CharacterUpgradePopupPrefab()
	{
		CharacterUpgradePopupScript popup = Wiring.Fill(new GameObject("CharacterUpgradePopup").AddComponent<CharacterUpgradePopupScript>());
		Button(popup.m_CloseButton, "Close");
		Button(popup.m_ChangeAvatar, "Change Avatar");
		Button(popup.m_Continue, "Continue");
		popup.m_MessageHeader.text = "Upgrade your character!";
		popup.m_MessageDetails.text = "Your character is below the level this zone expects";
		return popup.gameObject;
	}

	static GameObject OfferPopupPrefab()
	{
		OfferPopupScript popup = Wiring.Fill(new GameObject("OfferPopup", typeof(UIPanel)).AddComponent<OfferPopupScript>());
		// The prefab's target is cleared, since the scene that shows the popup sets it.
		Unwire(popup, "m_Target");
		Button(popup.m_CloseButton, "Close");
		Button(popup.m_InviteFriendsButton, "Invite friends");
		Button(popup.m_FacebookLoginButton, "Login with Facebook");
		popup.m_CharacterStatus.text = "Free";
		popup.m_Loader.SetActive(false);
		return popup.gameObject;
	}

	static GameObject RateUsPrefab()
	{
		GameObject go = new GameObject("RateUsPrefab");
		Label(go, "Enjoying the game? Rate us!");
		return go;
	}

	// The friends gift popup's script with its parts, as the map opens it.
	static GameObject FriendsGiftPopupPrefab()
	{
		FriendsGiftPopupScript popup = new GameObject("FriendsGiftPopup", typeof(AudioSource)).AddComponent<FriendsGiftPopupScript>();
		popup.m_GiftItemPrefab = Engine.Prefab("Prefabs/GiftItem");
		Wiring.Fill(popup);
		Unwire(popup, "m_Target");
		popup.m_Header.text = "Ask your friends for energy";
		DragablePanel(popup.m_ItemsDragablePanel, popup.m_ItemsGrid);
		popup.m_HelpButton.AddComponent<BoxCollider>();
		Under(popup.m_HelpButtonText, popup.m_HelpButton);
		popup.m_HelpButtonText.text = "Ask";
		Button(popup.m_CloseButton, "Close");
		popup.m_FacebookLoginButton.gameObject.AddComponent<BoxCollider>();
		return popup.gameObject;
	}

	// A friend's row in the gift popup, checked at first.
	static GameObject GiftItemPrefab()
	{
		GiftItem row = new GameObject("GiftItem").AddComponent<GiftItem>();
		row.gameObject.AddComponent<JuneDragablePanelContent>();
		Wiring.Fill(row);
		Picture(row.m_ProfilePic);
		// Set flips the check box's own m_Value, so each friend starts checked.
		Set(row.m_CheckBox, "m_Value", true);
		return row.gameObject;
	}

	// A prefab's reference to the scene script that shows it is set when it is shown: the object made for it
	// leaves the prefab.
	static void Unwire(Component prefabScript, string field)
	{
		((Component)prefabScript.GetType().GetField(field).GetValue(prefabScript)).transform.parent = null;
		// The detach above uses GetField with only a name, which finds public fields alone, so a
		// non-public field there would make that line throw. The detached object stays in the
		// scene at the top level, and the field is then cleared so the prefab starts with no
		// target.
		Set(prefabScript, field, null);
	}

	#endregion
}

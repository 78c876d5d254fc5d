using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes and prefabs the scripts load, each built as its Unity scene would hold it: the scripts on
/// their objects with the inspector fields they need set (Wiring does the rest). Every scene holds a
/// GameInitializer with the managers' prefabs.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterPrefab("Managers/GameManager", GameManagerPrefab);
		Engine.RegisterPrefab("Managers/FlurrySessionManager", FlurryPrefab);
		Engine.RegisterPrefab("Managers/GhostInterface", GhostInterfacePrefab);
		Engine.RegisterPrefab("Prefabs/TutorialPrefab", TutorialPrefab);
		Engine.RegisterPrefab("Prefabs/AccountMigrationPopup", AccountMigrationPopupPrefab);
		Engine.RegisterScene("MainMenu", MainMenuScene);
		Engine.RegisterScene("Loading", LoadingScene);
	}

	#region Helpers

	// Sets an inspector field, public or [SerializeField].
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	// The UI root with its camera (the main camera, carrying NGUI's UICamera).
	static Transform UiRoot()
	{
		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		GameObject cam = new GameObject("Camera", typeof(Camera), typeof(UICamera));
		cam.tag = "MainCamera";
		cam.transform.parent = root.transform;
		cam.transform.localPosition = new Vector3(0, 0, -100);
		return root.transform;
	}

	static void Initializer()
	{
		GameInitializer initializer = new GameObject("GameInitializer").AddComponent<GameInitializer>();
		Set(initializer, "m_GameManager", Engine.Prefab("Managers/GameManager"));
		Set(initializer, "m_FlurrySessionManager", Engine.Prefab("Managers/FlurrySessionManager"));
		initializer.m_GhostInterfacePrefab = Engine.Prefab("Managers/GhostInterface");
	}

	// A tappable button: a collider and a caption.
	static void Button(GameObject button, string caption)
	{
		button.AddComponent<BoxCollider>().size = new Vector3(200, 80, 1);
		GameObject label = new GameObject("Label", typeof(UILabel));
		label.transform.parent = button.transform;
		label.GetComponent<UILabel>().text = caption;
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
		TweenPosition tween = go.AddComponent<TweenPosition>();
		tween.from = new Vector3(-1500, 0, 0);
		tween.to = new Vector3(1500, 0, 0);
		tween.duration = 0.5f;
		tween.eventReceiver = receiver;
		tween.enabled = false;
		return tween;
	}

	#endregion

	#region Managers

	static GameObject GameManagerPrefab()
	{
		GameObject go = new GameObject("GameManager");
		go.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/MenuMusic");
		GameManager manager = go.AddComponent<GameManager>();
		manager.m_fAppVersion = 1.2f;
		manager.m_fGravity = 9.8f;
		return go;
	}

	static GameObject FlurryPrefab()
	{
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

	static void MainMenuScene()
	{
		Transform root = UiRoot();
		Initializer();
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.transform.parent = root;
		menu.m_Camera = root.GetComponentInChildren<UICamera>();
		menu.m_AccoutMigrationPopupPrefab = Engine.Prefab("Prefabs/AccountMigrationPopup");
		Wiring.Fill(menu);
		Button(menu.m_PlayButton, "Play");
		Button(menu.m_FriendsButton, "Friends");
		Button(menu.m_StoreButton, "Store");
		Button(menu.m_SettingsButton, "Settings");
		Button(menu.m_AchievementsButton, "Achievements");
		GameObject settings = menu.m_SettingsGroup;
		UIInput nameInput = menu.m_PlayerName.gameObject.AddComponent<UIInput>();
		nameInput.label = menu.m_PlayerName;
		Under(menu.m_PlayerName, settings);
		foreach (GameObject button in new GameObject[] { menu.m_SoundButton, menu.m_SoundFxButton })
		{
			Button(button, "On");
			Under(button, settings);
		}
		Button(menu.m_ResetProgress, "Reset progress");
		Button(menu.m_EmailButton, "Support");
		Button(menu.m_DoneButton, "Done");
		menu.m_FacebookButton.gameObject.AddComponent<BoxCollider>();
		foreach (GameObject part in new GameObject[] { menu.m_ResetProgress, menu.m_EmailButton, menu.m_DoneButton, menu.m_FacebookButton.gameObject, menu.m_Loader.gameObject })
			Under(part, settings);
		settings.SetActive(false);
		menu.m_FacebookLoginLoader.SetActive(false);
		menu.m_Popup.m_ListenerObject = menu.gameObject;
		Button(menu.m_Popup.m_OkButton, "OK");
		Button(menu.m_Popup.m_CancelButton, "Cancel");
		menu.m_Popup.gameObject.SetActive(false);
	}

	static GameObject TutorialPrefab()
	{
		GameObject go = new GameObject("TutorialPrefab", typeof(UIPanel));
		FirstTimeTutorialScript tutorial = go.AddComponent<FirstTimeTutorialScript>();
		Wiring.FillList(tutorial, "m_Tutorials", 6);
		Wiring.Fill(tutorial);
		GameObject[] steps = tutorial.m_Tutorials.ToArray();
		Button(tutorial.m_TestRunButton, "Test race");
		Under(tutorial.m_TestRunButton, steps[0]);
		Button(tutorial.m_FacebookLoginButton, "Login with Facebook");
		Button(tutorial.m_SkipFacebookButton, "Later");
		foreach (GameObject part in new GameObject[] { tutorial.m_FacebookLoginButton, tutorial.m_SkipFacebookButton, tutorial.m_Tutorial0Character, tutorial.m_Tutorial0MessageBox, tutorial.m_Loader.gameObject })
			Under(part, steps[1]);
		Label(tutorial.m_Tutorial0MessageBox, "Connect with Facebook to race your friends");
		tutorial.m_PlayerNameInput.label = tutorial.m_PlayerNameInput.gameObject.AddComponent<UILabel>();
		Button(tutorial.m_PlayerNameEnterButton, "Go");
		foreach (GameObject part in new GameObject[] { tutorial.m_PlayerNameInput.gameObject, tutorial.m_PlayerNameEnterButton, tutorial.m_Tutorial1Character, tutorial.m_Tutorial1MessageBox })
			Under(part, steps[2]);
		Label(tutorial.m_Tutorial1MessageBox, "What is your name?");
		Button(tutorial.m_ThanksButton, "Thanks");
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
		foreach (GameObject step in steps)
			step.SetActive(false);
		return go;
	}

	static GameObject AccountMigrationPopupPrefab()
	{
		AccountMigrationPopup popup = new GameObject("AccountMigrationPopup").AddComponent<AccountMigrationPopup>();
		Wiring.Fill(popup);
		Button(popup.m_OkButton, "Keep local progress");
		Button(popup.m_CancelButton, "Take online progress");
		return popup.gameObject;
	}

	static void LoadingScene()
	{
		UiRoot();
		Initializer();
		Wiring.Fill(new GameObject("Loading").AddComponent<Loading>());
	}

	#endregion
}

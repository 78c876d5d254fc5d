using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's stack of scenes. Every change goes through the "Loading" scene, which loads the scene now
/// on top (CurrentScene); while the stack is empty, the current scene is the one Unity has loaded.
/// SceneAttributes hand values from one scene to the next. A change asked with unloadUnusedAssets set
/// frees unused assets before the loading screen.
/// </summary>
public class SceneManager
{
	const string LOADING_SCENE = "Loading";

	static readonly List<string> _Stack = new List<string>();

	public static Dictionary<string, object> SceneAttributes = new Dictionary<string, object>();

	public static string CurrentScene
	{
		get { return _Stack.Count > 0 ? _Stack[_Stack.Count - 1] : Application.loadedLevelName; }
	}

	// Makes the scene current: the top of the stack when it is that scene already, else pushed.
	public static void ChangeScene(string sceneName, bool unloadUnusedAssets)
	{
		if (_Stack.Count == 0 || CurrentScene != sceneName)
			_Stack.Add(sceneName);
		Load(unloadUnusedAssets);
	}

	public static void PushScene(string sceneName, bool unloadUnusedAssets)
	{
		_Stack.Add(sceneName);
		Load(unloadUnusedAssets);
	}

	// The scene at the bottom is never popped: popping it reloads it.
	public static void PopScene(bool unloadUnusedAssets)
	{
		if (_Stack.Count > 1)
			RemoveTopSceneFromStack();
		Load(unloadUnusedAssets);
	}

	// Pops down to the scene; when it is not on the stack, it becomes the only one.
	public static void PopSceneTo(string sceneName, bool unloadUnusedAssets)
	{
		while (_Stack.Count > 0 && CurrentScene != sceneName)
			RemoveTopSceneFromStack();
		if (_Stack.Count == 0)
			_Stack.Add(sceneName);
		Load(unloadUnusedAssets);
	}

	public static void RemoveTopSceneFromStack()
	{
		if (_Stack.Count > 0)
			_Stack.RemoveAt(_Stack.Count - 1);
	}

	static void Load(bool unloadUnusedAssets)
	{
		if (unloadUnusedAssets)
			Resources.UnloadUnusedAssets();
		Application.LoadLevel(LOADING_SCENE);
	}
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: a fresh player (engine and data folder) per test, small scenes built as the host
/// builds them, and frames run through the stand-in loop.
/// </summary>
public static class Play
{
	public static string Fresh()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("GAME_DATA", data);
		Engine.Reset();
		UnityEngine.Random.seed = 7;
		for (int i = 0; i < 100; i++)
			SceneManager.RemoveTopSceneFromStack();
		return data;
	}

	// The game started in this process the way the example starts it, on the given data folder.
	public static void Game(string data, string scene)
	{
		Environment.SetEnvironmentVariable("GAME_DATA", data);
		Program.Start(scene);
	}

	// Runs whole seconds until the condition holds, at most the given number.
	public static bool Until(Func<bool> condition, int seconds)
	{
		for (int i = 0; i < seconds && !condition(); i++)
			Engine.Wait(1f);
		return condition();
	}

	// A scene object carrying the script, its inspector fields wired as the host wires them.
	public static T Scene<T>(Action<T> setUp = null) where T : Component
	{
		T component = null;
		Engine.Build(delegate
		{
			GameObject go = new GameObject(typeof(T).Name);
			component = Wiring.Fill(go.AddComponent<T>());
			if (setUp != null)
				setUp(component);
		});
		return component;
	}

	public static GameObject Object(string name, Vector3 position, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.position = position;
		return go;
	}

	public static void Seconds(float seconds)
	{
		Engine.Wait(seconds);
	}
}

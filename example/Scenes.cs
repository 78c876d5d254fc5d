using UnityEngine;

/// <summary>
/// The scenes and prefabs the scripts load, each built as its Unity scene would hold it.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
	}
}

// Stand-in for the project's Flurry analytics wrapper (an analytics service): each event is printed,
// nothing is sent. It lives on a scene object that survives level loads.
using System.Collections.Generic;
using UnityEngine;

public class FlurrySessionManager : MonoBehaviour
{
	public static FlurrySessionManager instance;
	public static bool FlurrySessionEnded = true;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void FlurryStartSession()
	{
		FlurrySessionEnded = false;
	}

	public void FlurryEndSession()
	{
		FlurrySessionEnded = true;
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters)
			pairs.Add(p.Key + "=" + p.Value);
		Debug.Log("[Flurry] " + eventName + " " + string.Join(" ", pairs.ToArray()));
	}
}

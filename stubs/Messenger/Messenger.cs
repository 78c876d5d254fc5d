// Stand-in for the "Messenger" broadcaster: typed listeners per event name, Broadcast calls each one,
// MarkAsPermanent keeps an event's listeners over a level load, and the MessengerHelper object clears the
// others when a level is loaded: those of the objects the load destroyed, as the new level's objects have
// listened in their Awake by then. AssignMessengerHelper hands the messenger the helper object the game
// made, which then lives across levels.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

public static class Messenger
{
	private static readonly Dictionary<string, Delegate> s_EventTable = new Dictionary<string, Delegate>();
	private static readonly List<string> s_PermanentMessages = new List<string>();

	public static void AssignMessengerHelper(GameObject helper)
	{
		UnityEngine.Object.DontDestroyOnLoad(helper);
	}

	public static void MarkAsPermanent(string eventType)
	{
		if (!s_PermanentMessages.Contains(eventType))
			s_PermanentMessages.Add(eventType);
	}

	// A fresh start of the player: no listeners at all.
	internal static void Reset()
	{
		s_EventTable.Clear();
		s_PermanentMessages.Clear();
	}

	public static void Cleanup()
	{
		foreach (string eventType in new List<string>(s_EventTable.Keys))
		{
			if (s_PermanentMessages.Contains(eventType))
				continue;
			Delegate kept = null;
			foreach (Delegate listener in s_EventTable[eventType].GetInvocationList())
			{
				if (!(listener.Target is UnityEngine.Object) || (UnityEngine.Object)listener.Target != null)
					kept = Delegate.Combine(kept, listener);
			}
			if (kept == null)
				s_EventTable.Remove(eventType);
			else
				s_EventTable[eventType] = kept;
		}
	}

	private static void Add(string eventType, Delegate listener)
	{
		Delegate current;
		s_EventTable.TryGetValue(eventType, out current);
		if (current != null && current.GetType() != listener.GetType())
			throw new InvalidOperationException(string.Format("Listener for \"{0}\" has type {1}, the event's listeners have type {2}", eventType, listener.GetType().Name, current.GetType().Name));
		s_EventTable[eventType] = Delegate.Combine(current, listener);
	}

	private static T Listeners<T>(string eventType) where T : class
	{
		Delegate d;
		if (!s_EventTable.TryGetValue(eventType, out d))
			return null;
		T typed = d as T;
		if (typed == null)
			throw new InvalidOperationException(string.Format("Broadcasting \"{0}\" with arguments its listeners do not take ({1})", eventType, d.GetType().Name));
		return typed;
	}

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }

	public static void Broadcast(string eventType)
	{
		Callback callback = Listeners<Callback>(eventType);
		if (callback != null)
			callback();
	}

	public static void Broadcast<T>(string eventType, T arg1)
	{
		Callback<T> callback = Listeners<Callback<T>>(eventType);
		if (callback != null)
			callback(arg1);
	}
}

public class MessengerHelper : MonoBehaviour
{
	private void OnLevelWasLoaded(int level)
	{
		Messenger.Cleanup();
	}
}

/*
 * Holds the shared helpers: a log call that forwards to Unity's console, a reader that turns an
 * XML text asset under Resources into an object of the requested type, list helpers that scan
 * their input once in order, and clock and device values. The Unix epoch field is the base of both
 * timestamp conversions, so a CurrentUTCTimestamp value passed to FromUnixTimestamp gives back the
 * same whole second in UTC.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Logging, reading data files from Resources, small list helpers, and the device and clock values.
/// </summary>
public class Util
{
	static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static void Log(object message)
	{
		Debug.Log(message);
	}

	// Reads an XML data file from Resources; a missing file gives the default value.
	public static T DeSerializeFromResource<T>(string resourceName)
	{
		// The as-cast gives null both when nothing is found at that path and when the asset is not
		// a TextAsset; either way the caller gets default(T), which is null for a list type.
		TextAsset asset = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
		if (asset == null)
			return default(T);
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		using (StringReader reader = new StringReader(asset.text))
		{
			return (T)serializer.Deserialize(reader);
		}
	}

	public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
	{
		foreach (T item in items)
			action(item);
	}

	public static List<T> FilterList<T>(IEnumerable<T> items, Func<T, bool> predicate)
	{
		List<T> found = new List<T>();
		foreach (T item in items)
		{
			if (predicate(item))
				found.Add(item);
		}
		return found;
	}

	public static T FirstOrDefault<T>(IEnumerable<T> items, Func<T, bool> predicate)
	{
		foreach (T item in items)
		{
			if (predicate(item))
				return item;
		}
		return default(T);
	}

	public static bool Contains<T>(IEnumerable<T> items, T item)
	{
		foreach (T each in items)
		{
			if (EqualityComparer<T>.Default.Equals(each, item))
				return true;
		}
		return false;
	}

	public static int CurrentUTCTimestamp
	{
		// The cast truncates toward zero, so 90.9 seconds after the epoch gives 90.
		get { return (int)(DateTime.UtcNow - UNIX_EPOCH).TotalSeconds; }
	}

	public static DateTime FromUnixTimestamp(int timestamp)
	{
		return UNIX_EPOCH.AddSeconds(timestamp);
	}

	public static string DeviceId
	{
		get { return SystemInfo.deviceUniqueIdentifier; }
	}

	public static string DeviceModel
	{
		get { return SystemInfo.deviceModel; }
	}
}

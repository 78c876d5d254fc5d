using UnityEngine;

namespace DragonVale.Constants
{
	/// <summary>
	/// The dragon race's saved values (the selected dragon, the last finishing place), kept in PlayerPrefs.
	/// </summary>
	public static class SaveData
	{
		public static int GetIntData(string key)
		{
			return PlayerPrefs.GetInt(key);
		}

		public static void SaveIntData(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}
	}
}

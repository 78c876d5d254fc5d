using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// The game's key/value save, kept in a file under persistentDataPath. SaveWithHash writes it together
/// with a hash of its content; ValidateStorage reads it back and starts over from empty when the hash
/// does not match, so an edited save is not trusted.
/// </summary>
public class LocalStorage
{
	const string FILE_NAME = "LocalStorage.txt";

	static LocalStorage _Instance;

	Dictionary<string, string> m_Values = new Dictionary<string, string>();

	public static LocalStorage Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new LocalStorage();
				_Instance.ValidateStorage();
			}
			return _Instance;
		}
	}

	string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	// One line per key: the key and the value, tab separated and escaped; the last line is the hash.
	string Content()
	{
		List<string> keys = new List<string>(m_Values.Keys);
		keys.Sort(StringComparer.Ordinal);
		StringBuilder content = new StringBuilder();
		foreach (string key in keys)
			content.Append(Escape(key)).Append('\t').Append(Escape(m_Values[key])).Append('\n');
		return content.ToString();
	}

	static string Escape(string text)
	{
		return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
	}

	static string Unescape(string text)
	{
		// One pass, so an escaped backslash before an "n" or "t" stays a backslash.
		return Regex.Replace(text, @"\\(.)", delegate(Match m)
		{
			string c = m.Groups[1].Value;
			return c == "n" ? "\n" : c == "t" ? "\t" : c;
		});
	}

	static string Hash(string content)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(content)));
		}
	}

	public void ValidateStorage()
	{
		m_Values = new Dictionary<string, string>();
		if (!File.Exists(FilePath))
			return;
		string text = File.ReadAllText(FilePath);
		int hashStart = text.LastIndexOf('\n', Math.Max(0, text.Length - 2)) + 1;
		string content = text.Substring(0, hashStart);
		if (Hash(content) != text.Substring(hashStart).Trim())
		{
			Util.Log("[LocalStorage] The save does not match its hash; starting over");
			return;
		}
		foreach (string line in content.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int tab = line.IndexOf('\t');
			m_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
		}
	}

	public void SaveWithHash()
	{
		string content = Content();
		File.WriteAllText(FilePath, content + Hash(content) + "\n");
	}

	public void DeleteAll()
	{
		m_Values.Clear();
		if (File.Exists(FilePath))
			File.Delete(FilePath);
	}

	public bool HasKey(string key)
	{
		return m_Values.ContainsKey(key);
	}

	public string GetString(string key)
	{
		string value;
		return m_Values.TryGetValue(key, out value) ? value : string.Empty;
	}

	public void SetString(string key, string value)
	{
		m_Values[key] = value ?? string.Empty;
	}

	// A missing key reads as 0.
	public int GetInt(string key)
	{
		int value;
		return int.TryParse(GetString(key), out value) ? value : 0;
	}

	public int GetIntOrDefault(string key)
	{
		return GetInt(key);
	}

	public void SetInt(string key, int value)
	{
		m_Values[key] = value.ToString();
	}

	public void Increment(string key)
	{
		SetInt(key, GetInt(key) + 1);
	}

	public bool GetBool(string key)
	{
		return GetInt(key) == 1;
	}

	public void SetBool(string key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}
}

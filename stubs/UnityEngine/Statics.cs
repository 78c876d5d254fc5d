// Stand-in for the Unity engine's static services: Time (fixed 1/60 s frames times timeScale), Input
// (set by the host for one frame), SystemInfo, Screen, Application (levels, URLs, quit, persistentDataPath from
// GAME_DATA), Debug (prints), Resources (registered prefabs, files under Resources/, blank placeholders
// for missing art), PlayerPrefs (a file under persistentDataPath), Physics, Random (seeded from GAME_SEED)
// and the engine's enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Menu, Home,
		UpArrow, DownArrow, LeftArrow, RightArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_TimeScale = 1f;
		internal static float s_Realtime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;
		private static float s_FixedDeltaTime = 0.02f;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }

		internal static void BeginFrame()
		{
			s_FrameCount++;
			s_DeltaTime = Engine.FrameTime * s_TimeScale;
			s_Time += s_DeltaTime;
			s_Realtime += Engine.FrameTime;
		}

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_Realtime = 0f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_FixedDeltaTime = 0.02f;
		}
	}

	public static class Input
	{
		private static Vector3 s_MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		private static bool s_MouseDown;
		private static bool s_MouseUp;
		private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		/// <summary>
		/// Only button 0 can report a press or release in this stub; Unity reports buttons 1 and 2
		/// as well.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		// The characters typed this frame: letters, digits, space, backspace ('\b') and return ('\n').
		public static string inputString
		{
			get
			{
				// Built from a set of keys, so each key gives at most one character per frame, in
				// the set's enumeration order and only in lowercase; Unity keeps the characters in
				// typing order, repeats included, with their case.
				string typed = string.Empty;
				foreach (KeyCode key in s_KeysDown)
				{
					if (key >= KeyCode.A && key <= KeyCode.Z)
						typed += (char)('a' + (key - KeyCode.A));
					else if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
						typed += (char)('0' + (key - KeyCode.Alpha0));
					else if (key == KeyCode.Space)
						typed += " ";
					else if (key == KeyCode.Backspace)
						typed += "\b";
					else if (key == KeyCode.Return)
						typed += "\n";
				}
				return typed;
			}
		}

		internal static void Press(Vector3 position)
		{
			s_MousePosition = position;
			s_MouseDown = true;
		}

		internal static void Release(Vector3 position)
		{
			s_MousePosition = position;
			s_MouseUp = true;
		}

		internal static void PressKey(KeyCode key)
		{
			s_KeysDown.Add(key);
		}

		internal static void EndFrame()
		{
			s_MouseDown = false;
			s_MouseUp = false;
			s_KeysDown.Clear();
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed text in this stub; in Unity it is the running device's model.
		/// </summary>
		public static string deviceModel { get { return "Stand-in Android device"; } }

		// Stable for the machine, as a device's identifier is.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
					return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", string.Empty).ToLowerInvariant();
			}
		}
	}

	public static class Screen
	{
		// A setting: GAME_SCREEN=WIDTHxHEIGHT, by default 1280x800.
		public static int width { get { return Size(0, 1280); } }
		public static int height { get { return Size(1, 800); } }

		private static int Size(int part, int fallback)
		{
			string[] size = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? string.Empty).Split('x');
			int value;
			return size.Length == 2 && int.TryParse(size[part], out value) ? value : fallback;
		}
		/// <summary>
		/// Fixed at 240 in this stub; in Unity it is the density the screen reports.
		/// </summary>
		public static float dpi { get { return 240f; } }
	}

	public static class Application
	{
		private static LogCallback s_LogCallback;

		public static bool isPlaying { get { return !Engine.EditMode; } }
		// Always false: the editor path would, for one, credit store items without a purchase.
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }

		// A setting: GAME_OFFLINE=1 makes the device look offline.
		public static NetworkReachability internetReachability
		{
			get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name, null);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.LoadLevel(name, operation);
			return operation;
		}

		public static void OpenURL(string url)
		{
			// Only prints the URL in this stub; Unity opens it with the system's browser or
			// handler.
			Debug.Log("[Application.OpenURL] " + url);
		}

		// The engine sends OnApplicationQuit to every script; the host ends after this frame.
		public static void Quit()
		{
			if (Engine.QuitRequested)
				return;
			Engine.QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null, false);
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		internal static void Logged(string condition, string stackTrace, LogType type)
		{
			LogCallback callback = s_LogCallback;
			if (callback == null)
				return;
			try
			{
				callback(condition, stackTrace, type);
			}
			catch (Exception)
			{
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Write(message == null ? "Null" : message.ToString(), LogType.Log);
		}

		/// <summary>
		/// Here and in LogError the prefix becomes part of both the printed text and the condition
		/// the log callback gets; Unity passes the bare message and conveys the level only through
		/// LogType.
		/// </summary>
		public static void LogWarning(object message)
		{
			Write("[Warning] " + message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write("[Error] " + message, LogType.Error);
		}

		public static void LogException(Exception e)
		{
			string trace = e.StackTrace ?? string.Empty;
			string[] lines = trace.Split('\n');
			string top = lines.Length > 0 ? lines[0].Trim() : string.Empty;
			Console.Out.WriteLine(string.Format("[Exception] {0}: {1} {2}", e.GetType().Name, e.Message, top));
			Application.Logged(e.Message, trace, LogType.Exception);
		}

		private static void Write(string text, LogType type)
		{
			Console.Out.WriteLine(text);
			Application.Logged(text, string.Empty, type);
		}
	}

	public class TextAsset : Object
	{
		private string m_Text;

		internal TextAsset(string name, string text)
		{
			this.name = name;
			m_Text = text;
		}

		public string text { get { return m_Text; } }
	}

	public static class Resources
	{
		private static readonly string[] s_TextExtensions = { ".xml", ".json", ".txt", ".bytes" };
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			GameObject prefab = Engine.Prefab(path);
			// A prefab answers for itself and its components; a material or texture of the same path is its own asset.
			if (prefab != null && systemTypeInstance.IsInstanceOfType(prefab))
				return prefab;
			if (prefab != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
				return prefab.GetComponent(systemTypeInstance);
			string key = systemTypeInstance.Name + ":" + path;
			Object loaded;
			if (s_Loaded.TryGetValue(key, out loaded))
				return loaded;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string ext in s_TextExtensions)
				{
					string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (File.Exists(file))
						loaded = new TextAsset(Path.GetFileName(path), File.ReadAllText(file));
				}
			}
			// Missing art and sound: a blank placeholder named after the path.
			if (loaded == null && (typeof(AudioClip).IsAssignableFrom(systemTypeInstance) || typeof(Texture).IsAssignableFrom(systemTypeInstance) || typeof(Material).IsAssignableFrom(systemTypeInstance)))
			{
				// Unity's Load gives null for a missing asset instead.
				loaded = (Object)Activator.CreateInstance(systemTypeInstance);
				loaded.name = Path.GetFileName(path);
			}
			if (loaded != null)
				s_Loaded[key] = loaded;
			return loaded;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Done at once, unloading nothing, in this stub; in Unity the operation frees assets
			// that are no longer referenced and completes later.
			AsyncOperation done = new AsyncOperation();
			done.m_IsDone = true;
			return done;
		}

		internal static void Reset()
		{
			s_Loaded.Clear();
		}
	}

	public static class PlayerPrefs
	{
		private static string s_LoadedFrom;
		private static Dictionary<string, string> s_Values = new Dictionary<string, string>();

		private static Dictionary<string, string> Values
		{
			get
			{
				string file = FilePath;
				if (s_LoadedFrom != file)
				{
					s_LoadedFrom = file;
					s_Values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		public static int GetInt(string key)
		{
			string v;
			int result;
			return Values.TryGetValue(key, out v) && int.TryParse(v, out result) ? result : 0;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString();
			// Every SetInt writes the whole file at once in this stub; Unity keeps changes in
			// memory until Save is called or the application quits.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		internal static void Reset()
		{
			s_LoadedFrom = null;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Collider c in Engine.ActiveColliders())
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, float.PositiveInfinity) && (!hit || h.m_Distance < hitInfo.m_Distance))
				{
					hitInfo = h;
					hit = true;
				}
			}
			return hit;
		}
	}

	public static class Network
	{
		public static bool isServer { get { return false; } }
	}

	public static class Random
	{
		private static System.Random s_Random = Create();

		private static System.Random Create()
		{
			int seed;
			string text = Environment.GetEnvironmentVariable("GAME_SEED");
			return !string.IsNullOrEmpty(text) && int.TryParse(text, out seed) ? new System.Random(seed) : new System.Random();
		}

		public static int seed { set { s_Random = new System.Random(value); } }

		// Integers: max is exclusive; floats: both ends are inclusive.
		public static int Range(int min, int max)
		{
			return min >= max ? min : s_Random.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)s_Random.NextDouble() * (max - min);
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The host program: starts a scene as Unity's first loaded scene and reads commands from standard input,
/// one a line: tap NAME, touch, key NAME, frames N, wait SECONDS, answer BUTTON, show, set NAME FIELD VALUE,
/// inspect NAME, quit. End of input quits. Started with --edit before the scene's name, it runs the scene as
/// the editor does, not playing.
/// </summary>
public static class Program
{
	public const string DefaultScene = "MainMenu";
	public const float SettleSeconds = 2f;

	private static GameObject s_Selected;

	public static int Main(string[] args)
	{
		int first = args.Length > 0 && args[0] == "--edit" ? 1 : 0;
		Engine.EditMode = first == 1;
		Start(args.Length > first ? args[first] : DefaultScene);
		string line;
		while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
			Command(line);
		Application.Quit();
		return 0;
	}

	public static void Start(string sceneName)
	{
		Scenes.Register();
		Engine.LoadFirstLevel(sceneName);
		Engine.Wait(SettleSeconds);
	}

	public static void Command(string line)
	{
		string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
		string verb = parts[0].ToLowerInvariant();
		string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (verb)
		{
			case "":
				break;
			case "tap":
				Tap(argument);
				break;
			case "touch":
				Touch(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
				break;
			case "key":
				KeyCode key;
				// A lone digit names its number key; other numbers are not key names.
				if (argument.Length == 1 && char.IsDigit(argument[0]))
					argument = "Alpha" + argument;
				if (Enum.TryParse<KeyCode>(argument, true, out key) && char.IsLetter(argument[0]))
				{
					Engine.PressKey(key);
					Engine.Frame();
				}
				else
				{
					Console.Out.WriteLine("key: unknown key " + argument);
				}
				break;
			case "frames":
				Engine.Frames(ParseInt(argument, 1));
				break;
			case "wait":
				Engine.Wait(ParseFloat(argument, 1f));
				break;
			case "answer":
				Answer(argument);
				break;
			case "show":
				Show(Console.Out);
				break;
			case "set":
				Set(argument);
				break;
			case "inspect":
				Inspect(argument);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.Out.WriteLine("unknown command: " + line);
				break;
		}
	}

	private static int ParseInt(string text, int fallback)
	{
		int value;
		return int.TryParse(text, out value) ? value : fallback;
	}

	private static float ParseFloat(string text, float fallback)
	{
		float value;
		return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : fallback;
	}

	// The active object with that path, else the most recently made active object with that name; NAME#N
	// is the Nth of the objects with that name or path, in the order show lists them.
	public static GameObject Find(string nameOrPath)
	{
		int nth = 0, seen = 0;
		int hash = nameOrPath.LastIndexOf('#');
		if (hash > 0 && int.TryParse(nameOrPath.Substring(hash + 1), out nth))
			nameOrPath = nameOrPath.Substring(0, hash);
		GameObject byName = null;
		foreach (GameObject go in Engine.SceneObjects())
		{
			if (!go.activeInHierarchy)
				continue;
			string path = Engine.PathOf(go);
			if (nth == 0 && path == nameOrPath)
				return go;
			if (go.name == nameOrPath || path == nameOrPath || path.EndsWith("/" + nameOrPath))
			{
				byName = go;
				if (++seen == nth)
					return go;
			}
		}
		return nth > 0 ? null : byName;
	}

	// A touch on the object: mouse down over it with OnPress(true), then mouse up with OnPress(false) and
	// OnClick, one frame each. As with NGUI, a disabled collider or input switched off on the UI camera
	// keeps the widget from getting the events.
	private static void Tap(string nameOrPath)
	{
		GameObject go = Find(nameOrPath);
		if (go == null)
		{
			Console.Out.WriteLine("tap: no active object " + nameOrPath);
			return;
		}
		Camera cam = Camera.main;
		Vector3 screen = cam != null ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		screen.z = 0f;
		Collider collider = go.GetComponent<Collider>();
		bool reached = (collider == null || collider.enabled) && !InputOff();
		if (!reached)
			Console.Out.WriteLine("tap: " + nameOrPath + " does not take the touch");
		if (reached && s_Selected != go)
		{
			if (s_Selected != null)
				s_Selected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			s_Selected = go;
			go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
		Engine.PressMouse(screen);
		UICamera.hoveredObject = reached ? go : null;
		if (reached)
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
		Engine.ReleaseMouse(screen);
		if (reached && go != null)
		{
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (go != null)
				go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		Engine.Frame();
		UICamera.hoveredObject = null;
	}

	private static bool InputOff()
	{
		foreach (UICamera c in (UICamera[])UnityEngine.Object.FindObjectsOfType(typeof(UICamera)))
		{
			if (!c.useMouse && !c.useTouch)
				return true;
		}
		return false;
	}

	private static void Touch(Vector3 screen)
	{
		Engine.PressMouse(screen);
		Engine.Frame();
		Engine.ReleaseMouse(screen);
		Engine.Frame();
	}

	private static void Answer(string button)
	{
		if (!Etcetera.Answer(button))
			Console.Out.WriteLine("answer: no alert is waiting for " + button);
		Engine.Frame();
	}

	// The inspector's part: sets a field of a script on the object (a number, true or false, or a text), then
	// runs a frame, as the editor updates the scene after a change.
	private static void Set(string argument)
	{
		string[] parts = argument.Split(new char[] { ' ' }, 3);
		GameObject go = parts.Length == 3 ? Find(parts[0]) : null;
		if (go != null)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				FieldInfo f = c.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null)
					continue;
				object value;
				try
				{
					value = Convert.ChangeType(parts[2], f.FieldType, CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					if (!(e is FormatException || e is InvalidCastException || e is OverflowException))
						throw;
					Console.Out.WriteLine("set: " + parts[2] + " is no " + f.FieldType.Name + " for " + parts[1]);
					return;
				}
				f.SetValue(c, value);
				Engine.Frame();
				return;
			}
		}
		Console.Out.WriteLine("set: no such object and field: " + argument);
	}

	// The inspector's view of the object and everything under it: each one's position, then each component's
	// fields (values, the names of the objects they point at, the lengths of lists).
	private static void Inspect(string nameOrPath)
	{
		GameObject root = Find(nameOrPath);
		if (root == null)
		{
			Console.Out.WriteLine("inspect: no active object " + nameOrPath);
			return;
		}
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			Console.Out.WriteLine(Engine.PathOf(t.gameObject) + " at " + t.position);
			foreach (Component c in t.GetComponents<Component>())
			{
				if (c is Transform)
					continue;
				StringBuilder line = new StringBuilder("  " + c.GetType().Name + ":");
				if (c is tk2dBaseSprite)
					line.Append(" sprite=" + ((tk2dBaseSprite)c).CurrentSprite.name);
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), true).Length > 0)
						line.Append(" " + f.Name + "=" + Value(f.GetValue(c)));
				}
				Console.Out.WriteLine(line);
			}
		}
	}

	private static string Value(object value)
	{
		if (value is UnityEngine.Object)
			return (UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name;
		if (value is ICollection)
			return "[" + ((ICollection)value).Count + "]";
		return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	// The loaded scene, then every active label's text, sprite's name and slider's value, by path.
	public static void Show(TextWriter output)
	{
		output.WriteLine("scene: " + Application.loadedLevelName);
		foreach (GameObject go in Engine.SceneObjects())
		{
			if (!go.activeInHierarchy)
				continue;
			foreach (UIWidget w in go.GetComponents<UIWidget>())
			{
				if (!w.enabled)
					continue;
				UILabel label = w as UILabel;
				UISprite sprite = w as UISprite;
				if (label != null)
					output.WriteLine("label " + Engine.PathOf(go) + ": " + label.text.Replace("\n", "\\n"));
				else if (sprite != null)
					output.WriteLine("sprite " + Engine.PathOf(go) + ": " + sprite.spriteName);
			}
			foreach (UISlider slider in go.GetComponents<UISlider>())
				output.WriteLine("slider " + Engine.PathOf(go) + ": " + slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}

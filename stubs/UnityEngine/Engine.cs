// Stand-in for the Unity player loop, driven by the host program (not part of Unity's API).
// The host registers scene builders and prefabs, loads the first scene and calls Frame(); each frame runs
// Start, FixedUpdate with trigger overlap, Update, Invoke timers, coroutines, LateUpdate, then the pending
// destroys and level loads, in Unity's order. Exceptions in a script's message are logged and the frame
// goes on, as in the engine. In edit mode (EditMode, set by the host) the scene runs as the editor runs
// it: only [ExecuteInEditMode] scripts get their messages, with no physics, timers or coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		private class InvokeEntry
		{
			public MonoBehaviour m_Owner;
			public string m_Method;
			public float m_Time;
			public float m_Repeat;
		}

		private class DestroyEntry
		{
			public Object m_Target;
			public float m_Time;
		}

		private static readonly List<GameObject> s_Objects = new List<GameObject>();
		private static readonly List<Component> s_PendingAwake = new List<Component>();
		private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		private static readonly List<string> s_SceneOrder = new List<string>();
		private static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>();
		private static readonly Dictionary<string, GameObject> s_Assets = new Dictionary<string, GameObject>();
		private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static readonly List<DestroyEntry> s_Destroys = new List<DestroyEntry>();
		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		private static Dictionary<long, Collider[]> s_TriggerPairs = new Dictionary<long, Collider[]>();
		private static int s_Building;
		private static bool s_AssetMode;
		private static float s_FixedAccumulator;
		private static string s_PendingLevel;
		private static AsyncOperation s_PendingOperation;

		public static bool QuitRequested;
		public static bool EditMode;
		public static string LoadedLevelName = string.Empty;
		public static int LoadedLevel = -1;

		#region Host side

		public static void RegisterScene(string sceneName, Action builder)
		{
			if (!s_Scenes.ContainsKey(sceneName))
				s_SceneOrder.Add(sceneName);
			s_Scenes[sceneName] = builder;
		}

		// The factory runs once, on the first Resources.Load of the path; what it makes is an asset: it is
		// not in the scene and gets no messages, and Instantiate copies it.
		public static void RegisterPrefab(string path, Func<GameObject> factory)
		{
			s_Prefabs[path] = factory;
			s_Assets.Remove(path);
		}

		public static GameObject Prefab(string path)
		{
			GameObject asset;
			if (s_Assets.TryGetValue(path, out asset))
				return asset;
			Func<GameObject> factory;
			if (!s_Prefabs.TryGetValue(path, out factory))
				return null;
			bool wasAssetMode = s_AssetMode;
			s_AssetMode = true;
			try
			{
				asset = factory();
			}
			finally
			{
				s_AssetMode = wasAssetMode;
			}
			s_Assets[path] = asset;
			return asset;
		}

		// Loads the first scene at once, as the player does at start.
		public static void LoadFirstLevel(string sceneName)
		{
			DoLoadLevel(sceneName);
		}

		public static void Frame()
		{
			Time.BeginFrame();
			RunStarts();
			s_FixedAccumulator += Time.deltaTime;
			while (!EditMode && Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.s_InFixedStep = true;
				CallAll("FixedUpdate");
				Time.s_InFixedStep = false;
				RunTriggers();
			}
			CallAll("Update");
			if (!EditMode)
			{
				RunInvokes();
				RunCoroutines();
			}
			CallAll("LateUpdate");
			RunDestroys();
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				DoLoadLevel(level);
			}
			Input.EndFrame();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
				Frame();
		}

		public static void Wait(float seconds)
		{
			Frames((int)Math.Ceiling(seconds / FrameTime - 1e-4));
		}

		public static void PressMouse(Vector3 screenPosition)
		{
			Input.Press(screenPosition);
		}

		public static void ReleaseMouse(Vector3 screenPosition)
		{
			Input.Release(screenPosition);
		}

		public static void PressKey(KeyCode key)
		{
			Input.PressKey(key);
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.m_Destroyed)
					live.Add(go);
			}
			return live;
		}

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				path = t.name + "/" + path;
			return path;
		}

		// Forgets every object, timer and registration, as a fresh start of the player.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_PendingAwake.Clear();
			s_Scenes.Clear();
			s_SceneOrder.Clear();
			s_Prefabs.Clear();
			s_Assets.Clear();
			s_Invokes.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_TriggerPairs.Clear();
			s_Building = 0;
			s_AssetMode = false;
			s_FixedAccumulator = 0f;
			s_PendingLevel = null;
			s_PendingOperation = null;
			QuitRequested = false;
			EditMode = false;
			LoadedLevelName = string.Empty;
			LoadedLevel = -1;
			Time.Reset();
			Input.EndFrame();
			Resources.Reset();
			PlayerPrefs.Reset();
			Messenger.Reset();
			Application.RegisterLogCallback(null);
			AndroidJavaObject.installedPackages.Clear();
		}

		#endregion

		#region Objects and components

		internal static void Register(GameObject go)
		{
			if (s_AssetMode)
			{
				go.m_IsAsset = true;
				return;
			}
			s_Objects.Add(go);
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			if (type == typeof(Transform) && go.transform != null)
				return go.transform;
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (needed != null && go.GetComponent(needed) == null)
						AddComponent(go, needed);
				}
			}
			Component c = CreateComponent(go, type);
			if (type == typeof(Transform) || go.m_IsAsset)
				return c;
			if (s_Building > 0)
				s_PendingAwake.Add(c);
			else if (go.activeInHierarchy)
				AwakeAndEnable(c);
			return c;
		}

		// Objects made while a scene is built, or a copy is made, get Awake when the building is done.
		internal static void BeginBuilding()
		{
			s_Building++;
		}

		internal static void EndBuilding()
		{
			s_Building--;
			if (s_Building > 0)
				return;
			List<Component> pending = new List<Component>(s_PendingAwake);
			s_PendingAwake.Clear();
			foreach (Component c in pending)
			{
				if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy)
					AwakeAndEnable(c);
			}
		}

		internal static void AddPending(Component c)
		{
			s_PendingAwake.Add(c);
		}

		public static void Build(Action builder)
		{
			BeginBuilding();
			try
			{
				builder();
			}
			finally
			{
				EndBuilding();
			}
		}

		// In edit mode only the scripts marked [ExecuteInEditMode] run.
		private static bool Runs(Component c)
		{
			return !EditMode || !(c is MonoBehaviour) || c.GetType().IsDefined(typeof(ExecuteInEditMode), true);
		}

		private static void AwakeAndEnable(Component c)
		{
			if (c.m_Destroyed || !Runs(c))
				return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				if (c is MonoBehaviour)
					CallMessage(c, "Awake", null, false);
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.m_Enabled && !c.m_OnEnableCalled && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
			{
				c.m_OnEnableCalled = true;
				if (c is MonoBehaviour)
					CallMessage(c, "OnEnable", null, false);
			}
		}

		private static void Disable(Component c)
		{
			if (!c.m_OnEnableCalled)
				return;
			c.m_OnEnableCalled = false;
			if (c is MonoBehaviour)
				CallMessage(c, "OnDisable", null, false);
		}

		internal static List<GameObject> Hierarchy(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			AddHierarchy(root, all);
			return all;
		}

		private static void AddHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.m_Children)
				AddHierarchy(child.gameObject, all);
		}

		internal static List<GameObject> CollectActive(GameObject root)
		{
			List<GameObject> active = new List<GameObject>();
			if (root.m_IsAsset || root.transform == null)
				return active;
			foreach (GameObject go in Hierarchy(root))
			{
				if (go.activeInHierarchy)
					active.Add(go);
			}
			return active;
		}

		internal static void ActivationChanged(GameObject root, List<GameObject> activeBefore)
		{
			if (root.m_IsAsset || root.m_Destroyed)
				return;
			foreach (GameObject go in Hierarchy(root))
			{
				bool was = activeBefore.Contains(go), now = go.activeInHierarchy;
				if (was == now)
					continue;
				foreach (Component c in new List<Component>(go.m_Components))
				{
					if (now)
					{
						if (s_Building > 0)
						{
							if (!c.m_Awoken && !s_PendingAwake.Contains(c))
								s_PendingAwake.Add(c);
						}
						else
						{
							AwakeAndEnable(c);
						}
					}
					else
					{
						Disable(c);
						if (c is MonoBehaviour)
							StopCoroutines((MonoBehaviour)c, null, null);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_GameObject == null || b.m_GameObject.m_IsAsset || !b.m_Awoken || !b.m_GameObject.activeInHierarchy)
				return;
			if (b.m_Enabled)
				AwakeAndEnable(b);
			else
				Disable(b);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (Object.IsNull(obj) || obj.m_DestroyQueued)
				return;
			if (delay <= 0f)
				obj.m_DestroyQueued = true;
			DestroyEntry entry = new DestroyEntry();
			entry.m_Target = obj;
			entry.m_Time = Time.time + delay;
			s_Destroys.Add(entry);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if ((go != null && go.m_IsAsset) || (component != null && component.m_GameObject.m_IsAsset))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (go != null)
			{
				List<GameObject> all = Hierarchy(go);
				foreach (GameObject each in all)
				{
					foreach (Component c in new List<Component>(each.m_Components))
						Disable(c);
				}
				foreach (GameObject each in all)
				{
					foreach (Component c in new List<Component>(each.m_Components))
						ReleaseComponent(c);
					each.m_Destroyed = true;
				}
				if (go.transform.m_Parent != null)
					go.transform.m_Parent.m_Children.Remove(go.transform);
				s_Objects.RemoveAll(delegate(GameObject o) { return o.m_Destroyed; });
			}
			else if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy Transform component.");
					return;
				}
				Disable(component);
				ReleaseComponent(component);
				component.m_GameObject.m_Components.Remove(component);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		private static void ReleaseComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			if (c.m_Awoken && c is MonoBehaviour)
				CallMessage(c, "OnDestroy", null, false);
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				CancelInvoke(mb, null);
				StopCoroutines(mb, null, null);
			}
		}

		#endregion

		#region Scenes

		internal static void LoadLevel(string sceneName, AsyncOperation operation)
		{
			s_PendingLevel = sceneName;
			s_PendingOperation = operation;
		}

		private static void DoLoadLevel(string sceneName)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (go.transform.parent == null && !go.m_DontDestroyOnLoad)
					DestroyNow(go);
			}
			s_Destroys.RemoveAll(delegate(DestroyEntry e) { return Object.IsNull(e.m_Target); });
			LoadedLevelName = sceneName;
			LoadedLevel = s_SceneOrder.IndexOf(sceneName);
			Action builder;
			// A name with no builder still clears the scene and loads it empty here, whereas Unity
			// logs an error for a level not in the build settings and keeps the current scene.
			if (s_Scenes.TryGetValue(sceneName, out builder))
				Build(builder);
			else
				Debug.Log(string.Format("[Engine] scene '{0}' is not registered: an empty scene is loaded", sceneName));
			SendToAll("OnLevelWasLoaded", LoadedLevel, true);
			if (s_PendingOperation != null)
			{
				s_PendingOperation.m_IsDone = true;
				s_PendingOperation = null;
			}
		}

		#endregion

		#region Messages

		private static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_MethodCache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_MethodCache[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		// As the engine does, a value is handed to a method taking one parameter of a fitting type, and a
		// method without parameters is called whether a value is given or not.
		private static MethodInfo Pick(MethodInfo[] methods, object value, bool hasValue)
		{
			MethodInfo noParameter = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 0)
				{
					if (noParameter == null)
						noParameter = m;
				}
				else if (hasValue && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value)))
				{
					return m;
				}
			}
			// A method that needs a value but is sent none is skipped here, so the message counts
			// as unreceived; Unity instead logs that the function requires a parameter.
			return noParameter;
		}

		// Calls the message on one component; returns false when it has no such method.
		internal static bool CallMessage(Component c, string name, object value, bool hasValue)
		{
			MethodInfo m = Pick(Methods(c.GetType(), name), value, hasValue);
			if (m == null)
				return false;
			Invoke(c, m, value);
			return true;
		}

		private static void Invoke(Component c, MethodInfo m, object value)
		{
			object result;
			try
			{
				result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			// Any message that returns an IEnumerator runs as a coroutine here, Awake and Update
			// included, while Unity lets only some messages, such as Start, be coroutines.
			if (routine != null && c is MonoBehaviour)
				StartCoroutine((MonoBehaviour)c, routine, m.Name);
		}

		private static bool SendToComponents(GameObject go, string name, object value, bool hasValue, bool enabledOnly)
		{
			bool received = false;
			foreach (Component c in new List<Component>(go.m_Components))
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || (enabledOnly && !mb.m_Enabled))
					continue;
				if (CallMessage(mb, name, value, hasValue))
					received = true;
			}
			return received;
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy)
				return;
			if (!SendToComponents(go, name, value, hasValue, false) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(string.Format("SendMessage {0} has no receiver!", name));
		}

		internal static void BroadcastMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy)
				return;
			bool received = false;
			foreach (GameObject each in Hierarchy(go))
			{
				if (each.activeInHierarchy && SendToComponents(each, name, value, hasValue, false))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(string.Format("BroadcastMessage {0} has no receiver!", name));
		}

		// Sends a message to every active script in the scene (OnApplicationQuit, OnApplicationPause...).
		public static void SendToAll(string name, object value, bool hasValue)
		{
			if (EditMode)
				return;
			foreach (GameObject go in SceneObjects())
			{
				if (go.activeInHierarchy)
					SendToComponents(go, name, value, hasValue, false);
			}
		}

		private static void CallAll(string name)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
					continue;
				foreach (Component c in new List<Component>(go.m_Components))
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed || !mb.m_Enabled || !mb.m_Started || go.m_Destroyed || !go.activeInHierarchy)
						continue;
					CallMessage(mb, name, null, false);
				}
			}
		}

		private static void RunStarts()
		{
			foreach (GameObject go in SceneObjects())
			{
				foreach (Component c in new List<Component>(go.m_Components))
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.m_Enabled || !go.activeInHierarchy)
						continue;
					mb.m_Started = true;
					CallMessage(mb, "Start", null, false);
				}
			}
		}

		#endregion

		#region Invoke and coroutines

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			InvokeEntry entry = new InvokeEntry();
			entry.m_Owner = owner;
			entry.m_Method = method;
			entry.m_Time = Time.time + Math.Max(0f, delay);
			entry.m_Repeat = repeat;
			s_Invokes.Add(entry);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(delegate(InvokeEntry e) { return e.m_Owner == (object)owner && (method == null || e.m_Method == method); });
		}

		private static void RunInvokes()
		{
			float now = Time.time;
			foreach (InvokeEntry entry in new List<InvokeEntry>(s_Invokes))
			{
				if (!s_Invokes.Contains(entry) || entry.m_Time > now + 1e-5f)
					continue;
				if (entry.m_Owner.m_Destroyed)
				{
					s_Invokes.Remove(entry);
					continue;
				}
				if (entry.m_Repeat > 0f)
					entry.m_Time += entry.m_Repeat;
				else
					s_Invokes.Remove(entry);
				MethodInfo[] methods = Methods(entry.m_Owner.GetType(), entry.m_Method);
				MethodInfo m = Pick(methods, null, false);
				if (m == null)
					Debug.LogError(string.Format("Trying to Invoke method: {0}.{1} couldn't be called.", entry.m_Owner.GetType().Name, entry.m_Method));
				else
					Invoke(entry.m_Owner, m, null);
			}
		}

		internal static IEnumerator CallForRoutine(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = Pick(Methods(owner.GetType(), methodName), value, value != null);
			if (m == null)
			{
				Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName));
				return null;
			}
			try
			{
				return m.Invoke(owner, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name));
				co.m_Done = true;
				return co;
			}
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.m_Owner != (object)owner)
					continue;
				if ((methodName == null && routine == null) || (methodName != null && co.m_Method == methodName) || (routine != null && co.m_Routine == routine))
					co.m_Done = true;
			}
		}

		private static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_Done = true;
					return;
				}
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
						co.m_Done = true;
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator)
				{
					co.m_Stack.Push((IEnumerator)yielded);
					continue;
				}
				co.m_Wait = yielded;
				WaitForSeconds wait = yielded as WaitForSeconds;
				if (wait != null)
					co.m_ResumeAt = Time.time + wait.m_Seconds;
				return;
			}
		}

		private static bool Ready(Coroutine co)
		{
			object wait = co.m_Wait;
			if (wait is WaitForSeconds)
				return Time.time + 1e-5f >= co.m_ResumeAt;
			if (wait is Coroutine)
				return ((Coroutine)wait).m_Done;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			return true;
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in new List<Coroutine>(s_Coroutines))
			{
				if (co.m_Done)
					continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
				{
					co.m_Done = true;
					continue;
				}
				if (co.m_StartFrame == Time.frameCount && !(co.m_Wait is WaitForSeconds))
					continue;
				if (Ready(co))
					Step(co);
			}
			s_Coroutines.RemoveAll(delegate(Coroutine c) { return c.m_Done; });
		}

		#endregion

		#region Destroys and triggers

		private static void RunDestroys()
		{
			float now = Time.time;
			foreach (DestroyEntry entry in new List<DestroyEntry>(s_Destroys))
			{
				if (entry.m_Time <= now + 1e-5f)
				{
					s_Destroys.Remove(entry);
					DestroyNow(entry.m_Target);
				}
			}
		}

		private static long PairKey(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | y : (y << 32) | x;
		}

		// Trigger messages go to every script on both objects (and on the rigidbody's object), enabled or
		// not, as the engine sends them; one of the two needs a Rigidbody.
		private static void RunTriggers()
		{
			// Only enter and exit are sent here; Unity also sends OnTriggerStay at each physics
			// step while a pair overlaps.
			List<Collider> colliders = ActiveColliders();
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					// Only colliders on one GameObject are kept apart here; Unity also never pairs
					// colliders that share one Rigidbody, such as a parent's and a child's.
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject)
						continue;
					if (a.attachedRigidbody == null && b.attachedRigidbody == null)
						continue;
					// Overlap is tested on the colliders' bounds boxes here, where Unity tests
					// their actual shapes.
					if (!a.bounds.Intersects(b.bounds))
						continue;
					long key = PairKey(a, b);
					now[key] = new Collider[] { a, b };
					if (!s_TriggerPairs.ContainsKey(key))
						entered.Add(now[key]);
				}
			}
			List<Collider[]> exited = new List<Collider[]>();
			foreach (KeyValuePair<long, Collider[]> kv in s_TriggerPairs)
			{
				if (!now.ContainsKey(kv.Key))
					exited.Add(kv.Value);
			}
			s_TriggerPairs = now;
			foreach (Collider[] pair in entered)
			{
				SendTrigger(pair[0], pair[1], "OnTriggerEnter");
				SendTrigger(pair[1], pair[0], "OnTriggerEnter");
			}
			foreach (Collider[] pair in exited)
			{
				if (Object.IsNull(pair[0]) || Object.IsNull(pair[1]) || !pair[0].enabled || !pair[1].enabled)
					continue;
				if (!pair[0].gameObject.activeInHierarchy || !pair[1].gameObject.activeInHierarchy)
					continue;
				SendTrigger(pair[0], pair[1], "OnTriggerExit");
				SendTrigger(pair[1], pair[0], "OnTriggerExit");
			}
		}

		private static void SendTrigger(Collider self, Collider other, string message)
		{
			if (Object.IsNull(self) || Object.IsNull(other) || !self.gameObject.activeInHierarchy)
				return;
			SendToComponents(self.gameObject, message, other, true, false);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
				SendToComponents(body.gameObject, message, other, true, false);
		}

		internal static List<Collider> ActiveColliders()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && !col.m_Destroyed && col.enabled)
						colliders.Add(col);
				}
			}
			return colliders;
		}

		#endregion
	}
}

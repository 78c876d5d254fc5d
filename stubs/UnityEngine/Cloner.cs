// Stand-in for the Unity engine's Instantiate: copies a GameObject, its children and components, copying
// the fields Unity serializes (public or [SerializeField], of serializable types) and re-pointing every
// reference to an object inside the copied hierarchy to its copy. The copy then gets Awake and OnEnable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const int MaxDepth = 7;

		private class ReferenceComparer : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component sourceComponent = original as Component;
			GameObject source = sourceComponent != null ? sourceComponent.gameObject : original as GameObject;
			if (source == null)
			{
				Object copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
			GameObject result;
			Engine.BeginBuilding();
			try
			{
				result = CopyHierarchy(source, null, map);
				result.name = source.name + "(Clone)";
				Transform t = result.transform;
				t.m_LocalPosition = place ? position : source.transform.position;
				t.m_LocalRotation = place ? rotation : source.transform.rotation;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component from = pair.Key as Component;
					if (from != null && !(from is Transform))
						CopyFields(from, pair.Value, map, 0);
				}
			}
			finally
			{
				Engine.EndBuilding();
			}
			return sourceComponent != null ? map[sourceComponent] : result;
		}

		private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform;
			t.m_LocalPosition = source.transform.m_LocalPosition;
			t.m_LocalRotation = source.transform.m_LocalRotation;
			t.m_LocalScale = source.transform.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component added = Engine.CreateComponent(copy, c.GetType());
				if (!copy.m_IsAsset)
					Engine.AddPending(added);
				map[c] = added;
			}
			foreach (Transform child in source.transform.m_Children)
				CopyHierarchy(child.gameObject, t, map);
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0)
				return false;
			return IsSerializableType(f.FieldType);
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t))
				return false;
			return t.IsSerializable && t.Assembly != typeof(object).Assembly;
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
			}
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				if (f.DeclaringType == typeof(Object) || !IsSerialized(f))
					continue;
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
			}
		}

		private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a serializable class type stays null in the copy here, whereas
			// Unity, which cannot store null for such a class, gives the copy a new instance of
			// it.
			if (value == null)
				return null;
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine"))
				return value;
			if (depth >= MaxDepth)
				return null;
			if (t.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
					copy.SetValue(CopyValue(source.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in source)
					copy.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
				return copy;
			}
			object instance = t.IsValueType ? value : Activator.CreateInstance(t, true);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}
	}
}

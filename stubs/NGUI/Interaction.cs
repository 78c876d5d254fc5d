// Stand-in for the NGUI asset's input and layout pieces: UIEventListener (fires onClick when the object
// gets the OnClick message), UIImageButton, UIInput (typed into with the host's key
// command while selected), UIToggle, UISlider, UIGrid, UIScrollView, UICenterOnChild, UIPlayTween,
// EventDelegate, NGUITools and NGUIMath.
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	private void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}

public class UIImageButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
}

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_Callback;

	public EventDelegate(Callback call)
	{
		m_Callback = call;
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list != null)
			list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d.m_Callback != null)
				d.m_Callback();
		}
	}
}

// Selected by a tap; while selected, the letters, digits and spaces the host types go into the text,
// and Backspace removes the last character.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] private string m_Value = string.Empty;
	[System.NonSerialized] private bool m_Selected;

	public string value
	{
		get { return m_Value; }
		set
		{
			m_Value = value ?? string.Empty;
			if (label != null)
				label.text = m_Value;
		}
	}

	public string text { get { return value; } set { this.value = value; } }

	// Typing goes on from the text the label shows.
	private void OnSelect(bool selected)
	{
		m_Selected = selected && enabled;
		if (m_Selected && label != null)
			m_Value = label.text;
	}

	private void Update()
	{
		if (!m_Selected)
			return;
		// Enter is dropped here and nothing is submitted, unlike NGUI's UIInput, which fires its
		// onSubmit on Enter.
		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (m_Value.Length > 0)
					value = m_Value.Substring(0, m_Value.Length - 1);
			}
			else if (c != '\n')
			{
				value = m_Value + c;
			}
		}
	}
}

public class UIToggle : MonoBehaviour
{
	[SerializeField] private bool m_Value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public bool value
	{
		get { return m_Value; }
		set
		{
			if (m_Value == value)
				return;
			m_Value = value;
			EventDelegate.Execute(onChange);
		}
	}

	private void OnClick()
	{
		value = !m_Value;
	}
}

public class UISlider : MonoBehaviour
{
	[SerializeField] private float m_Value = 1f;
	/// <summary>
	/// The thumb is never moved in this stub, unlike NGUI's UISlider, which places it to match the
	/// value.
	/// </summary>
	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (m_Value == v)
				return;
			m_Value = v;
			EventDelegate.Execute(onChange);
		}
	}

	public float sliderValue { get { return value; } set { this.value = value; } }
}

// Lays its active children out in rows of cellWidth x cellHeight.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			child.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z) : new Vector3(cellWidth * y, -cellHeight * x, child.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		repositionNow = false;
	}

	private void Update()
	{
		if (repositionNow)
			Reposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;
	public Vector3 currentMomentum = Vector3.zero;

	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform); }
	}

	public void ResetPosition()
	{
		transform.localPosition = Vector3.zero;
		currentMomentum = Vector3.zero;
	}
}

// Centres the scroll view it sits in on one of its children: the view's centre is where the view stood
// before it was scrolled.
public class UICenterOnChild : MonoBehaviour
{
	[System.NonSerialized] private GameObject m_Centered;

	public GameObject centeredObject { get { return m_Centered; } }

	public void Recenter()
	{
		Transform closest = null;
		float best = float.MaxValue;
		Transform view = transform.parent != null ? transform.parent : transform;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			float d = Mathf.Abs(view.localPosition.x + view.InverseTransformPoint(child.position).x);
			if (d < best)
			{
				best = d;
				closest = child;
			}
		}
		if (closest != null)
			CenterOn(closest);
	}

	public void CenterOn(Transform target)
	{
		Transform view = transform.parent != null ? transform.parent : transform;
		Vector3 offset = view.InverseTransformPoint(target.position);
		// The view jumps to the child at once here, unlike NGUI's UICenterOnChild, which springs
		// it there over several frames.
		view.localPosition = new Vector3(-offset.x, -offset.y, view.localPosition.z);
		m_Centered = target.gameObject;
	}
}

// Plays every tween on the target (and its children when includeChildren is set).
public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public bool includeChildren;
	public int tweenGroup;

	public void Play(bool forward)
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? target.GetComponentsInChildren<UITweener>(true) : target.GetComponents<UITweener>();
		foreach (UITweener t in tweens)
		{
			if (t.tweenGroup == tweenGroup)
				t.Play(forward);
		}
	}
}

public static class NGUITools
{
	public static T AddWidget<T>(GameObject parent) where T : UIWidget
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(parent);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera c in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
		{
			if ((c.cullingMask & (1 << layer)) != 0)
				return c;
		}
		return null;
	}
}

public static class NGUIMath
{
	// Bounds of the active widgets under the transform, in its own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in relativeTo.GetComponentsInChildren<UIWidget>())
		{
			Vector3 half = new Vector3(w.width * 0.5f, w.height * 0.5f, 0f);
			Vector3 lo = relativeTo.InverseTransformPoint(w.transform.TransformPoint(-half));
			Vector3 hi = relativeTo.InverseTransformPoint(w.transform.TransformPoint(half));
			if (!any)
			{
				b = new Bounds(lo, Vector3.zero);
				any = true;
			}
			else
			{
				b.Encapsulate(lo);
			}
			b.Encapsulate(hi);
		}
		return b;
	}
}

// Stand-in for the NGUI asset's tweens (UITweener, TweenScale, TweenPosition, TweenAlpha): an enabled tween
// runs over time (after its delay, on unscaled time unless told otherwise), applies its value each frame
// and, when a one-shot tween ends, disables itself, runs onFinished and sends callWhenFinished to its
// eventReceiver.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The factor runs from 0 to 1 across duration after the delay, bouncing between the ends in
/// PingPong, and OnUpdate turns it into the tweened value.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public int tweenGroup;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] private float m_Factor;
	[System.NonSerialized] private float m_Direction = 1f;
	[System.NonSerialized] private bool m_Started;
	[System.NonSerialized] private float m_StartTime;

	private void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!m_Started)
		{
			m_Started = true;
			m_StartTime = now + delay;
		}
		if (now < m_StartTime)
			return;
		m_Factor += (duration > 0f ? delta / duration : 1f) * m_Direction;
		if (style == Style.PingPong && (m_Factor > 1f || m_Factor < 0f))
		{
			m_Factor = m_Factor > 1f ? 2f - m_Factor : -m_Factor;
			m_Direction = -m_Direction;
		}
		bool finished = style == Style.Once && (m_Factor >= 1f || m_Factor <= 0f);
		m_Factor = Mathf.Clamp01(m_Factor);
		Sample(m_Factor, finished);
		if (!finished)
			return;
		enabled = false;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	public void Sample(float factor, bool isFinished)
	{
		// The factor reaches OnUpdate only clamped, so every tween here is linear, unlike NGUI,
		// which also applies the tween's easing method and animation curve.
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		m_Direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		m_Started = false;
		m_Factor = m_Direction < 0f ? 1f : 0f;
		Sample(m_Factor, false);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

// Fades the widget on its object, or the panel when there is no widget.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				return widget.alpha;
			UIPanel panel = GetComponent<UIPanel>();
			return panel != null ? panel.alpha : 1f;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = value;
				return;
			}
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
				panel.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}
}

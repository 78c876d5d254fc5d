// Stand-in for the GoKit tween library: Go.to runs a tween on a transform over time (scale to a value,
// or shake its position, scale or rotation and come back), then calls its complete handler. A hidden
// driver object steps the tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoShakeType { Position, Scale, Eulers }

public class GoTweenConfig
{
	internal bool m_HasScale;
	internal Vector3 m_Scale;
	internal bool m_HasShake;
	internal Vector3 m_ShakeAmount;
	internal GoShakeType m_ShakeType;
	internal int m_FrameMod = 1;

	public GoTweenConfig scale(float endValue)
	{
		return scale(new Vector3(endValue, endValue, endValue));
	}

	public GoTweenConfig scale(Vector3 endValue)
	{
		m_HasScale = true;
		m_Scale = endValue;
		return this;
	}

	public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod, bool useLocalProperties)
	{
		m_HasShake = true;
		m_ShakeAmount = shakeMagnitude;
		m_ShakeType = shakeType;
		m_FrameMod = Math.Max(1, frameMod);
		return this;
	}
}

public abstract class AbstractGoTween
{
	internal Action<AbstractGoTween> m_OnComplete;
	internal bool m_Complete;

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		m_OnComplete = onComplete;
	}

	public bool isComplete { get { return m_Complete; } }

	internal abstract void Step(float delta);
}

public class GoTween : AbstractGoTween
{
	private readonly Transform m_Target;
	private readonly float m_Duration;
	private readonly GoTweenConfig m_Config;
	private readonly Vector3 m_StartScale;
	private readonly Vector3 m_StartPosition;
	private readonly Vector3 m_StartEuler;
	private float m_Elapsed;
	private int m_Frame;

	internal GoTween(Transform target, float duration, GoTweenConfig config)
	{
		m_Target = target;
		m_Duration = duration;
		m_Config = config;
		m_StartScale = target.localScale;
		m_StartPosition = target.localPosition;
		m_StartEuler = target.localEulerAngles;
	}

	internal override void Step(float delta)
	{
		if (m_Target == null)
		{
			m_Complete = true;
			return;
		}
		m_Elapsed += delta;
		float t = m_Duration > 0f ? Mathf.Clamp01(m_Elapsed / m_Duration) : 1f;
		if (m_Config.m_HasScale)
			m_Target.localScale = Vector3.Lerp(m_StartScale, m_Config.m_Scale, t);
		if (m_Config.m_HasShake && (m_Frame++ % m_Config.m_FrameMod == 0 || t >= 1f))
		{
			Vector3 a = m_Config.m_ShakeAmount * (1f - t);
			Vector3 offset = new Vector3(UnityEngine.Random.Range(-a.x, a.x), UnityEngine.Random.Range(-a.y, a.y), UnityEngine.Random.Range(-a.z, a.z));
			if (t >= 1f)
				offset = Vector3.zero;
			if (m_Config.m_ShakeType == GoShakeType.Position)
				m_Target.localPosition = m_StartPosition + offset;
			else if (m_Config.m_ShakeType == GoShakeType.Scale)
				m_Target.localScale = m_StartScale + offset;
			else
				m_Target.localEulerAngles = m_StartEuler + offset;
		}
		if (t < 1f)
			return;
		m_Complete = true;
		if (m_OnComplete != null)
			m_OnComplete(this);
	}
}

public static class Go
{
	private class Driver : MonoBehaviour
	{
		internal readonly List<AbstractGoTween> m_Tweens = new List<AbstractGoTween>();

		private void Update()
		{
			foreach (AbstractGoTween tween in m_Tweens.ToArray())
				tween.Step(Time.deltaTime);
			m_Tweens.RemoveAll(delegate(AbstractGoTween t) { return t.m_Complete; });
		}
	}

	private static Driver s_Driver;

	public static GoTween to(Transform target, float duration, GoTweenConfig config)
	{
		if (s_Driver == null)
		{
			GameObject go = new GameObject("GoKit");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Driver = go.AddComponent<Driver>();
		}
		GoTween tween = new GoTween(target, duration, config);
		s_Driver.m_Tweens.Add(tween);
		return tween;
	}
}

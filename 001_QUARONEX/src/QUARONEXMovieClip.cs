using UnityEngine;

/// <summary>
/// A movie clip of the QUARONEX runtime: when shown it plays its frames once, from frame 1 to the last,
/// at its frame rate, and stays on the last frame. gotoAndPlay jumps to a frame and plays on from there.
/// Frames are numbered from 1; the clip has no art here.
/// </summary>
public class QUARONEXMovieClip : MonoBehaviour
{
	public int m_iFramesCount = 30;
	public float m_fFrameRate = 30f;

	private float m_fPlayTime;

	void OnEnable()
	{
		gotoAndPlay(1);
	}

	void Update()
	{
		m_fPlayTime += Time.deltaTime;
	}

	public void gotoAndPlay(int frame)
	{
		m_fPlayTime = (Mathf.Clamp(frame, 1, m_iFramesCount) - 1) / m_fFrameRate;
	}

	public int getCurrentFrameNumber()
	{
		return Mathf.Min(m_iFramesCount, 1 + Mathf.FloorToInt(m_fPlayTime * m_fFrameRate));
	}

	public int getFramesCount()
	{
		return m_iFramesCount;
	}
}

// Stand-in for the 2D Toolkit asset (tk2d): sprite collections that name their sprites, sprites that
// show one of them, an animator that plays clips from a library (a one-shot clip ends after its frames
// and raises AnimationCompleted), and the tk2d camera with its resolution overrides and zoom (applied every frame).
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name = string.Empty;
}

// Sprite ids are the positions of their names; a name not yet known is added.
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string spriteName)
	{
		int id = spriteNames.IndexOf(spriteName);
		if (id < 0)
		{
			spriteNames.Add(spriteName);
			id = spriteNames.Count - 1;
		}
		return id;
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		tk2dSpriteDefinition d = new tk2dSpriteDefinition();
		d.name = id >= 0 && id < spriteNames.Count ? spriteNames[id] : string.Empty;
		return d;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public int spriteId;
	[SerializeField] private tk2dSpriteCollectionData m_Collection;

	public tk2dSpriteCollectionData Collection
	{
		get { return m_Collection; }
		set { m_Collection = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return m_Collection != null ? m_Collection.Definition(spriteId) : new tk2dSpriteDefinition(); }
	}

	public int GetSpriteIdByName(string spriteName)
	{
		return m_Collection != null ? m_Collection.GetSpriteIdByName(spriteName) : 0;
	}

	public void SetSprite(tk2dSpriteCollectionData collection, int id)
	{
		m_Collection = collection;
		spriteId = id;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }

	public string name = string.Empty;
	public float fps = 30f;
	public int frameCount = 1;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string clipName)
	{
		for (int i = 0; i < clips.Length; i++)
		{
			if (clips[i] != null && clips[i].name == clipName)
				return i;
		}
		return -1;
	}

	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		int id = GetClipIdByName(clipName);
		return id >= 0 ? clips[id] : null;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	[NonSerialized] private tk2dSpriteAnimationClip m_Current;
	[NonSerialized] private float m_ClipTime;
	[NonSerialized] private bool m_Playing;

	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }
	public tk2dSpriteAnimationClip CurrentClip { get { return m_Current; } }

	public int GetClipIdByName(string clipName)
	{
		return Library != null ? Library.GetClipIdByName(clipName) : -1;
	}

	public void Play()
	{
		if (Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
			Play(Library.clips[DefaultClipId]);
	}

	public void Play(string clipName)
	{
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(clipName) : null;
		if (clip == null)
		{
			Debug.LogWarning("tk2dSpriteAnimator: no clip named " + clipName);
			return;
		}
		Play(clip);
	}

	private void Play(tk2dSpriteAnimationClip clip)
	{
		m_Current = clip;
		m_ClipTime = 0f;
		m_Playing = true;
	}

	public void Stop()
	{
		m_Playing = false;
	}

	private void Update()
	{
		if (!m_Playing || m_Current == null || m_Current.wrapMode != tk2dSpriteAnimationClip.WrapMode.Once)
			return;
		m_ClipTime += Time.deltaTime;
		if (m_ClipTime < m_Current.frameCount / Math.Max(m_Current.fps, 1e-3f))
			return;
		m_Playing = false;
		if (AnimationCompleted != null)
			AnimationCompleted(this, m_Current);
	}
}

public class tk2dCameraResolutionOverride
{
	public int width;
	public int height;
	public float scale = 1f;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[0];
	[SerializeField] private float m_ZoomFactor = 1f;

	public static tk2dCamera Instance
	{
		get { return (tk2dCamera)UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)); }
	}

	public float ZoomFactor
	{
		get { return m_ZoomFactor; }
		set { m_ZoomFactor = value; }
	}

	// The zoom takes effect each frame, as a tk2d camera applies it while enabled.
	private void LateUpdate()
	{
		UpdateCameraMatrix();
	}

	// Keeps the Unity camera's size in step with the zoom and the current resolution override.
	public void UpdateCameraMatrix()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null)
			return;
		float scale = resolutionOverride.Length > 0 && resolutionOverride[0] != null ? resolutionOverride[0].scale : 1f;
		cam.orthographicSize = Screen.height / 2f / Math.Max(scale * m_ZoomFactor, 1e-3f);
	}
}

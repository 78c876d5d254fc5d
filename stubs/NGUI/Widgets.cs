// Stand-in for the NGUI asset's widgets (UIWidget, UILabel, UISprite, UITexture), atlases, fonts, panels,
// UIRoot and UICamera. Widgets keep their state (text, sprite name, colour, alpha, size, depth); nothing
// is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] private Color m_Color = Color.white;
	[SerializeField] private int m_Width = 100;
	[SerializeField] private int m_Height = 100;
	[SerializeField] private int m_Depth;
	[System.NonSerialized] private Material m_Material;

	public Color color { get { return m_Color; } set { m_Color = value; } }
	public float alpha { get { return m_Color.a; } set { m_Color.a = value; } }
	public int width { get { return m_Width; } set { m_Width = value; } }
	public int height { get { return m_Height; } set { m_Height = value; } }
	public int depth { get { return m_Depth; } set { m_Depth = value; } }
	public Transform cachedTransform { get { return transform; } }

	public virtual Material material
	{
		get
		{
			if (m_Material == null)
				m_Material = new Material();
			return m_Material;
		}
		set { m_Material = value; }
	}

	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField] private string m_Text = string.Empty;
	[SerializeField] private UIFont m_Font;
	[SerializeField] private int m_FontSize = 16;
	[SerializeField] private Effect m_EffectStyle = Effect.None;

	public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	public UIFont font { get { return m_Font; } set { m_Font = value; } }
	public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	public Effect effectStyle { get { return m_EffectStyle; } set { m_EffectStyle = value; } }
}

public class UISprite : UIWidget
{
	[SerializeField] private string m_SpriteName = string.Empty;
	[SerializeField] private UIAtlas m_Atlas;

	public string spriteName { get { return m_SpriteName; } set { m_SpriteName = value ?? string.Empty; } }
	public UIAtlas atlas { get { return m_Atlas; } set { m_Atlas = value; } }

	public UISpriteData GetAtlasSprite()
	{
		return m_Atlas != null ? m_Atlas.GetSprite(m_SpriteName) : null;
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;
}

public class UISpriteData
{
	public string name = string.Empty;
	public int width = 100;
	public int height = 100;
}

// An atlas knows the sprites asked of it; each is a blank 100 x 100 sprite.
public class UIAtlas : MonoBehaviour
{
	[SerializeField] private List<UISpriteData> m_Sprites = new List<UISpriteData>();

	public UISpriteData GetSprite(string spriteName)
	{
		foreach (UISpriteData s in m_Sprites)
		{
			if (s.name == spriteName)
				return s;
		}
		UISpriteData data = new UISpriteData();
		data.name = spriteName;
		m_Sprites.Add(data);
		return data;
	}
}

public class UIFont : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] private float m_Alpha = 1f;
	[SerializeField] private int m_Depth;
	[SerializeField] private Vector4 m_ClipRange = new Vector4(0, 0, Screen.width, Screen.height);

	public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	public int depth { get { return m_Depth; } set { m_Depth = value; } }
	public Vector4 clipRange { get { return m_ClipRange; } set { m_ClipRange = value; } }

	// How far content with the given bounds must move to lie inside the clip area (x and y).
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float halfW = m_ClipRange.z * 0.5f, halfH = m_ClipRange.w * 0.5f;
		float left = m_ClipRange.x - halfW, right = m_ClipRange.x + halfW;
		float bottom = m_ClipRange.y - halfH, top = m_ClipRange.y + halfH;
		return new Vector3(Constrain(min.x, max.x, left, right), Constrain(min.y, max.y, bottom, top), 0f);
	}

	private static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		if (max - min > areaMax - areaMin)
			return areaMin - min;
		if (min < areaMin)
			return areaMin - min;
		if (max > areaMax)
			return areaMax - max;
		return 0f;
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = Screen.height;
}

// Input switches: with useMouse and useTouch both off, the host's taps reach no widget. hoveredObject is the
// widget the touch is on, set by the host while it sends that widget the touch (null for a touch on no widget).
public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
	public bool useMouse = true;
	public bool useTouch = true;
	public bool allowMultiTouch = true;
}

/*
 * A fading copy of the player's sprite for a trail effect. Init copies the parent animator's
 * current frame and colour. Start then runs Deactivate, so each trail begins hidden. Activate
 * restores full alpha and recopies the frame, and the sprite stays at the point given by
 * SetPosition while it fades.
 */
using UnityEngine;

public class PlayerTrail : MonoBehaviour
{
    private tk2dSprite m_ThisSprite;
    public tk2dSpriteAnimator m_ParentSprite;
    private bool m_StartTrail;
    private Color m_InitialColor;
    private float m_fAlpha;
    private Vector3 m_vSetPosition;

    public tk2dSprite ThisSprite
    {
        get { return m_ThisSprite;  }
    }

	// Use this for initialization
	void Awake () 
    {
        m_ThisSprite = GetComponent<tk2dSprite>();
	}

    void Start()
    {
        Init();
        Deactivate();
    }
	
	void Update ()
    {
        // Reapplied every frame so that movement of a parent transform cannot drag the ghost away
        // from its set point.
        transform.position = m_vSetPosition;

        // Lerp by 0.1 per frame takes alpha from 1 to 0.9, then 0.81. The fade depends on frame
        // rate and nears zero without reaching it.
        m_fAlpha = Mathf.Lerp(m_fAlpha,0,0.1f);
        m_ThisSprite.color = new Color(m_InitialColor.r, m_InitialColor.g, m_InitialColor.b, m_fAlpha);
	
    }

    public void Init()
    {
        m_StartTrail = true;
        m_ThisSprite = GetComponent<tk2dSprite>();
        m_ThisSprite.color = m_ParentSprite.Sprite.color;
        m_InitialColor = m_ParentSprite.Sprite.color;

        m_ThisSprite.spriteId = m_ParentSprite.Sprite.spriteId;
        m_fAlpha = 1;
    }


    /// <summary>
    /// This does not re-enable the component or the GameObject that Deactivate turned off. Update
    /// runs again only once both are active.
    /// </summary>
    public void Activate()
    {
        m_fAlpha = 1;
        m_ThisSprite.spriteId = m_ParentSprite.Sprite.spriteId;
    }

    public void Deactivate()
    {
        this.enabled = false;
        this.gameObject.SetActive(false);
    }

    public void SetPosition(Vector3 pos)
    {
        m_vSetPosition = pos;
    }
}

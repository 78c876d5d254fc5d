/*
 * A collected-star effect. Once m_bTriggerAnimation is set, each frame converts a screen position
 * to a world target at the star's own z, fades the sprite and slerps toward the target. The star
 * destroys itself when within 100 units of the target.
 */
using UnityEngine;

public class StarAnimation : MonoBehaviour
{
    public Vector3 m_vTargetScreenPosition;
    public bool m_bTriggerAnimation;
    public float m_fEffectSpeed;
    public tk2dSprite m_Sprite;
    private float m_fSpriteAlpha;



	// Use this for initialization
	void Start () 
    {
        m_Sprite = GetComponent<tk2dSprite>();
        m_fSpriteAlpha = m_Sprite.color.a;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_bTriggerAnimation == true)
        {
            Animate();
        }
	}

    private void Animate()
    {
        // The target is recomputed every frame, so it follows the camera as it moves.
        Vector3 target = Camera.mainCamera.ScreenToWorldPoint(m_vTargetScreenPosition);
        target = new Vector3(target.x,target.y,transform.position.z);
        // Alpha drops 0.1 per frame, not per second. Starting from 1, the sprite is transparent
        // after 10 frames and then goes negative.
        m_fSpriteAlpha -= 0.1f;
        m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, m_fSpriteAlpha);
        transform.position = Vector3.Slerp(transform.position, target, m_fEffectSpeed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target) < 100)
        {
            Destroy(this.gameObject);
        }

    }
}

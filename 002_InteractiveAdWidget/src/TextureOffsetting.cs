/*
 * Scrolls a material's texture offset. While on, the offset grows by scrollSpeed per second, along
 * x, or along negative y when upwords is set. While off, it decays toward 0 on x only and stops at
 * 0. TurnOn and TurnOff reset speed and offset and enable or disable the collider. Awake applies
 * TurnOff when the component starts off.
 */
using UnityEngine;

public class TextureOffsetting : MonoBehaviour
{
    public float scrollSpeed;
    public float offset;
    public bool upwords;

    private Material _material;

    public bool on = true;

	// Use this for initialization
	void Awake ()
    {
        // Reading renderer.material gives this object its own material instance, so the scrolling
        // does not affect other renderers.
        _material = renderer.material;

        if (on)
        {

        }
        else
        {
            TurnOff();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {

            float step = scrollSpeed*Time.deltaTime;
            if (on)
            {
                this.offset += step;
                if (!upwords)
                    _material.mainTextureOffset = new Vector2(this.offset, 0);
                else
                    _material.mainTextureOffset = new Vector2(0, -this.offset);
            }
            else if (!on && this.offset > 0)
            {

                // After TurnOff, the offset is 0.5 and the speed 0.002, so reaching 0 takes 0.5 /
                // 0.002 = 250 seconds.
                this.offset = Mathf.Max(0, this.offset - step);
                _material.mainTextureOffset = new Vector2(this.offset, 0);
            }
	}

    public void TurnOn()
    {
        on = true;
        offset = 0f;
        scrollSpeed = 0.3f;
        // The y of 0.5 lasts only until the next Update, which rewrites the offset from
        // this.offset.
        _material.mainTextureOffset = new Vector2(0f, 0.5f);
        collider.enabled = true;
    }

    public void TurnOff()
    {
        on = false;
        // A starting offset above 0 lets the off branch of Update ease it back down to 0.
        offset = 0.5f;
        scrollSpeed = 0.002f;
        _material.mainTextureOffset = new Vector2(0.5f, 0.5f); 
        collider.enabled = false;
    }
}

/*
 * Start fixes the base size for each platform, 1280 by 800 on Android and 1024 by 768 on iPhone,
 * and keeps the inspector values elsewhere. The first Update that finds a non-empty widget list
 * then scales each listed widget, and moves each listed position, by screen size divided by base
 * size.
 */
using System.Collections.Generic;
using UnityEngine;

//
// Scaling code
// If we want to run at a different resolution, we can just change these scripts instead of 
// having to fix all the prefabs
//
public class ResolutionIndependence : MonoBehaviour {
    public float m_fBaseWidth;
    public float m_fBaseHeight;
    public List<Transform> m_BgTextureList;
    private bool m_bUpdatedPositions = false;
    public List<Transform> m_ScalableWidgetList;
    public List<Transform> m_PositionWidgetList;
    
    void Start ()
    {
        // Set to base screen resolution for Android / iOS.
        if (Application.platform == RuntimePlatform.Android)
        {
            m_fBaseWidth = 1280;
            m_fBaseHeight = 800;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_fBaseWidth = 1024;
            m_fBaseHeight = 768;
        }
    }

	void Update ()
	{
        // The flag makes the change happen only once, because repeating it every frame would
        // compound the factor.
        if (!m_bUpdatedPositions)
        {
            if (m_PositionWidgetList.Count > 0 || m_ScalableWidgetList.Count > 0)
            {
                ChangeScale();
                ArrangePosition();

                m_bUpdatedPositions = true;
            }
        }
	}

    void ChangeScale ()
    {
        foreach (Transform widget in m_ScalableWidgetList)
        {
            Vector3 widgetScale = widget.localScale;
            Vector3 newScale = Vector3.zero;
            // For example, a base of 1280 by 800 on a 1920 by 1200 screen gives 1.5 on each axis,
            // so a scale of (2, 2, 1) becomes (3, 3, 1); z never changes.
            newScale = new Vector3(widgetScale.x * Screen.width / m_fBaseWidth,
                                    widgetScale.y * Screen.height / m_fBaseHeight,
                                    widgetScale.z);
            widget.localScale = newScale;
        }
    }

    void ArrangePosition ()
    {
        foreach (Transform widget in m_PositionWidgetList)
        {
            // This uses the world position, so the factor scales distance from the world origin
            // and not from a parent.
            Vector3 widgetPosition = widget.position;
            Vector3 newPosition = Vector3.zero;
            newPosition = new Vector3(widgetPosition.x * Screen.width / m_fBaseWidth,
                                        widgetPosition.y * Screen.height / m_fBaseHeight,
                                        widgetPosition.z);
            widget.position = newPosition;
        }
    }
}

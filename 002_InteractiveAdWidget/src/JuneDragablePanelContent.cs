/*
 * Turns a list item's own clicks, when m_bAddUIEventListener is set, into calls to the
 * OnClickListener that JuneDragablePanel.Populate assigns. Without a handler, a click does
 * nothing.
 */
using UnityEngine;
using System;

public class JuneDragablePanelContent : MonoBehaviour
{
    public UISprite m_ButtonBg;
    public UISprite m_Tick;
    public bool m_bAddUIEventListener;
    public string m_sMethodToCalled;
    public GameObject m_ListenerObject;
    public Action<GameObject> OnClickListener;

    public string m_sContent;

    void Start()
    {
        if (m_bAddUIEventListener)
        {
            UIEventListener.Get(gameObject).onClick += OnThisClick;
        }
        GetDragablePanel();
    }


    void OnThisClick(GameObject go)
    {
        if (OnClickListener != null)
            OnClickListener(go);
    }


    public void InitObject()
    {
        string[] currentList = null;
        if (currentList != null && Util.Contains(currentList, m_sContent))
        {
            m_Tick.enabled = true;
        }
        else
        {
            m_Tick.enabled = false;
        }
        m_ButtonBg.MakePixelPerfect();
        // Multiplies the existing scale, so each call compounds: calling this twice leaves the
        // scale at 0.36.
        m_ButtonBg.cachedTransform.localScale *= 0.6f;
    }

    public void GetDragablePanel()
    {
    }
}

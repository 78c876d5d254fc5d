/*
 * Fills the power-unlock popup with one row for each of a zone's powers. When its button is
 * tapped, it sends "PowerIntroOnClose" to m_Target and then destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerIntroItem : MonoBehaviour
{
    public UISprite m_Power;
    public UILabel m_PowerName;
    public UILabel m_Powerdescription;
}

public class PowerIntroPopup : MonoBehaviour
{
    public UILabel m_IntroMessage;

    public GameObject m_BreatButton;

    public List<PowerIntroItem> m_Powers;

    public GameObject m_Target;

    private void Start()
    {
        UIEventListener.Get(m_BreatButton).onClick += GreatButtonOnTap;
    }

    public void ShowPowerIntro(ZoneInfo zoneInfo)
    {
        int count = zoneInfo.Powers.Count;
        // Counts above 1 use "powers", so 2 gives "You have unlocked 2 new powers!", while 1 or 0
        // use "power".
        m_IntroMessage.text = string.Format("You have unlocked {0} new {1}!", count, (count > 1) ? "powers" : "power");

        int index = 0;
        foreach (var p in zoneInfo.Powers)
        {
            // m_Powers needs at least as many rows as the zone has powers, and rows left unused
            // keep their old content.
            PowerIntroItem powerItem = m_Powers[index];
            powerItem.m_Power.spriteName = p.Image;
            powerItem.m_PowerName.text = p.Name;
            powerItem.m_Powerdescription.text = p.Description;
            index += 1;
        }
    }

    private void GreatButtonOnTap(GameObject go)
    {
        if (m_Target != null)
        {
            m_Target.SendMessage("PowerIntroOnClose");
        }

        gameObject.SetActive(false);
        DestroyObject(gameObject);
    }
}

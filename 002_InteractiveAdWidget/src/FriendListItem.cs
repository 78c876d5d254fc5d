/*
 * Sets each star sprite from the flag at the same index, "Star" if earned and "star_grey" if not;
 * sprites past the array's end keep their current image.
 */
using UnityEngine;
using System.Collections.Generic;


public class FriendListItem : MonoBehaviour
{
    public GameObject m_ProfilePic;
    public GameObject m_Time;

    public List<UISprite> m_StarsList;

    public void ShowStars(bool[] starsEarned)
    {
        int i = 0;
        foreach (UISprite sprite in m_StarsList)
        {
            if (i < starsEarned.Length)
            {
                sprite.spriteName = starsEarned[i] ? "Star" : "star_grey";
            }
            i++;
        }
    }
}

/*
 * Only holds references to six best-time labels, with no logic.
 */
using UnityEngine;

public class LeaderboardContainer:MonoBehaviour
{
    public UILabel m_BestTime1;
    public UILabel m_BestTime2;
    public UILabel m_BestTime3;
    public UILabel m_BestTime4;
    public UILabel m_BestTime5;
    public UILabel m_BestTime6;
}

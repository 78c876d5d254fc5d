/*
 * Keeps parallax background pieces laid end to end, one chain per parallax level. Each BgStruct
 * pairs a level number with an ordered list of transforms. FillGap and ReArrengeBgs move each
 * piece to the m_EndOfBG point of the piece before it, using GotTheEndPoint. UpdateQueue recycles
 * a level's front piece to the back of its chain when a background reports that it has crossed.
 * The component runs in edit mode, where ticking m_ArrangeBgs in the inspector re-runs FillGap
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BackgroundManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several managers exist, the last one to wake is the one returned.
    /// </summary>
    private static BackgroundManager _Instance;

    /// <summary>
    /// True only while UpdateQueue is running.
    /// </summary>
    public bool m_bUdatingTheQueue;
    public float m_fSavedTime;
    public float m_UpdateTime;
    public bool m_ArrangeBgs;
    public bool m_bWoodland;
    public bool m_bPolaris;
    public bool m_bDowntown;
    public List<BgStruct> m_BgLevelsList = new List<BgStruct>();

    /// <summary>
    /// After the search in UpdateQueue, this refers to the matched BgStruct's own list. Its
    /// removals and additions therefore change that BgStruct directly.
    /// </summary>
    List<Transform> levelBgList = new List<Transform>();

    public static BackgroundManager instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        _Instance = this;
        m_fSavedTime = Time.time;
        FillGap();
    }

    void Start()
    {
        FillGap();
    }

    public void UpdateQueue(Transform bg)
    {
        //Called by each individual background that has crossed.
        
        m_bUdatingTheQueue = true;
        // The crossing object must carry a MovingBackground, whose parallax level selects the
        // chain to rotate.
        var parallaxLevel = bg.GetComponent<MovingBackground>().m_iParallaXLevel;
       
        //Find the Level number of the incoming BG
        for (int i = 0; i < m_BgLevelsList.Count; i++)
        {
            if (parallaxLevel == m_BgLevelsList[i].m_Level)
                levelBgList = m_BgLevelsList[i].m_BgTransformList;
        }
        //Find the reference to the last Bg which will serve as a position for the incoming BG in the current Level
        Vector3 position = levelBgList[levelBgList.Count - 1].GetComponent<MovingBackground>().m_EndOfBG.transform.position;

        // The front piece is recycled, whatever bg was passed in. For a chain [A,B,C], A moves to
        // C's end point and the list becomes [B,C,A].
        levelBgList[0].position = position;
        Transform firstBg = levelBgList[0];
        levelBgList.RemoveAt(0);

        // Destroyed pieces compare equal to null under Unity's == and are dropped. The i-- keeps
        // the element that shifts into slot i from being skipped.
        for (int i = 0; i < levelBgList.Count; i++)
        {
            if (levelBgList[i] == null)
            {
                levelBgList.RemoveAt(i);
                i--;
            }
        }

        levelBgList.Add(firstBg);


        m_bUdatingTheQueue = false;
    }

    void Update()
    {
        // In the editor, the arrange flag works as a one-shot button.
        if (Application.isPlaying == false)
        {
            if (m_ArrangeBgs == true)
            {
                FillGap();
                m_ArrangeBgs = false;
            }

        }
        else
        {

            // In play mode this only resets m_fSavedTime every m_UpdateTime seconds.
            if (Time.time - m_fSavedTime > m_UpdateTime)
            {

                m_fSavedTime = Time.time;
            }
        }
    }

    /// <summary>
    /// For each level, moves the first piece to 1024 units behind the player's x, keeping its y and
    /// z, then chains every later piece to its predecessor's end. A chain with a single piece
    /// breaks at j = 0 and is not moved.
    /// </summary>
    public void ReArrengeBgs(Vector3 playerPosition)
    {
        for (int i = 0; i < m_BgLevelsList.Count; i++)
        {
            var bgList = m_BgLevelsList[i].m_BgTransformList;
            for (int j = 0; j < bgList.Count; j++)
            {
                // The last piece has no successor to place, so the loop stops one short.
                if ((j+1) == bgList.Count)
                    break;
                Transform t = bgList[j];
                MovingBackground mb = t.GetComponent<MovingBackground>();
                Vector3 tPos = bgList[j].position;
                if (j == 0)
                {
                    t.position = new Vector3(playerPosition.x - 1024, tPos.y, tPos.z);
                    mb.Rearrenge();
                }
                tPos = mb.m_EndOfBG.position;
                bgList[j + 1].GetComponent<MovingBackground>().GotTheEndPoint(tPos);
            }

        }

    }

    //A hack method to fill the gaps in the level
    public void FillGap()
    {
        // Chains each piece to the end point of the one before it, without moving the first piece.
        for (int i = 0; i < m_BgLevelsList.Count; i++)
        {
            var bgList = m_BgLevelsList[i].m_BgTransformList;
            for (int j = 0; j < bgList.Count; j++)
            {
                if ((j + 1) >= bgList.Count)
                    break;
                Transform t = bgList[j];
                MovingBackground mb = t.GetComponent<MovingBackground>();
                Vector3 tPos = bgList[j].position;

                tPos = mb.m_EndOfBG.position;
                bgList[j + 1].GetComponent<MovingBackground>().GotTheEndPoint(tPos);
            }

        }


    }

    public void DisableForeground()
    {
        // The last BgStruct is treated as the foreground. Every piece in it is deactivated, and an
        // empty m_BgLevelsList throws here.
        int listIndex = m_BgLevelsList.Count - 1;
        int length = m_BgLevelsList[m_BgLevelsList.Count - 1].m_BgTransformList.Count;
        for (int j = 0; j < length; j++)
        {
            m_BgLevelsList[listIndex].m_BgTransformList[j].gameObject.SetActive(false);
        }
    }

    public void StopScrolling()
    {
        for (int i = 0; i < m_BgLevelsList.Count; i++)
        {
            var bgList = m_BgLevelsList[i].m_BgTransformList;
            for (int j = 0; j < bgList.Count; j++)
            {
                // DontRequireReceiver lets pieces with no StopScrolling handler be skipped without
                // an error.
                bgList[j].SendMessage("StopScrolling",SendMessageOptions.DontRequireReceiver);
            }
        }
    }        

}


/// <summary>
/// Serializable so that levels and their pieces can be set in the inspector. m_Level is compared
/// with == against a background's m_iParallaXLevel.
/// </summary>
[System.Serializable]
public class BgStruct
{
    public float m_Level;
    public List<Transform> m_BgTransformList; 
}

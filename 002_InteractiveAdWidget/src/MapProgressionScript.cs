/*
 * Shows the level map: each button named by a level number opens the single-player lobby, and a
 * marker with the player's avatar shows the current level. Start wires the back and marker
 * buttons, finds the button matching the current level, scrolls the map toward the marker and
 * schedules MoveCurrentLevel after 0.5 seconds. MoveCurrentLevel tweens the marker toward level
 * number plus one, through numbered waypoints first, and CurrentLevelMoveFinished repeats it. Both
 * only move while the current level number differs from the chosen node's name. Selecting a level
 * with no energy opens a refill popup, and OnOkClicked refills energy when that exact message is
 * confirmed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MapProgressionScript : MonoBehaviour {


    #region Members

    public GameObject m_BackButton;
    public GameObject m_CurrentLevel;
    public GameObject m_ScrollPanel;
    /// <summary>
    /// Each button's name must parse as an integer level number, or Convert.ToInt32 throws.
    /// </summary>
    public List<GameObject> m_ButtonList = new List<GameObject>();
    public GameObject m_MapPart_01;
    public GameObject m_MapPart_02;
    public GameObject m_MapPart_03;
    public Transform m_BackgroundTranform;
    public Transform m_MapContainer;
    public UIRoot m_Root;
    
    /// <summary>
    /// Button whose name equals the current level at Start. It stays null if no button matches.
    /// </summary>
    private GameObject m_NewUnlockedLevel;
    /// <summary>
    /// 1-based index of the next waypoint toward the next level. It is reset to 1 once a level node
    /// is targeted.
    /// </summary>
    private int m_iWayPointIndex;
    public PopUp m_PopUpWindow;
    public EnergyManager m_EnergyManager;
    #endregion

    #region Methods

    #region Events

    private void Awake()
    {
        
    }

    private void Start()
    {
        UIEventListener.Get(m_BackButton).onClick += BackButtonClicked;
        UIEventListener.Get(m_CurrentLevel).onClick += CurrentLevelOnSelect;

        int currentLevel = ZoneManager.CurrentLevelNumber;
        foreach (GameObject go in m_ButtonList)
        {
            UISprite sprite = go.GetComponent<UISprite>();
            int levelNumber = Convert.ToInt32(go.name);
            if (levelNumber == currentLevel)
                m_NewUnlockedLevel = go;

            sprite.MakePixelPerfect();
        }

        UISprite currentLevelSprite = m_CurrentLevel.transform.FindChild("Character").GetComponent<UISprite>();
        currentLevelSprite.spriteName = PlayerProfile.CurrentCharacterName + "_avatar";
        currentLevelSprite.MakePixelPerfect();
        // Scaling after MakePixelPerfect shrinks the native-size avatar to 70%. In the reverse
        // order the pixel-perfect call would undo the scale.
        currentLevelSprite.transform.localScale *= 0.7f;
        m_iWayPointIndex = 1;

        Invoke("MoveCurrentLevel", 0.5f);
        AlignMapToScreenResolution();

    }

    /// <summary>
    /// Scrolls so the marker sits at the left edge, clamped at both ends. With the panel at 0,
    /// marker x 2500, screen 1024 and total 3000, the position is -2500. Then sum is 3524, above
    /// 3000, so the position becomes -1976 and the view's right edge meets the map's end. A marker
    /// left of the origin clamps to the reset position.
    /// </summary>
    void AlignMapToScreenResolution()
    {
        float totalWidth = m_MapPart_01.transform.localScale.x + m_MapPart_02.transform.localScale.x +
            m_MapPart_03.transform.localScale.x;
        m_Root.manualHeight = Screen.height;

        UIPanel panel = m_ScrollPanel.GetComponent<UIPanel>();
        UIScrollView scrollView = m_ScrollPanel.GetComponent<UIScrollView>();
        panel.clipRange = new Vector4(0f, 0f, Screen.width, Screen.height);
        scrollView.ResetPosition();
        float maxOffset = panel.transform.localPosition.x; 
        float levelOffset = m_CurrentLevel.transform.localPosition.x; 
        float scrollerPosition = (m_ScrollPanel.transform.localPosition.x - m_CurrentLevel.transform.localPosition.x); 
       
            if (scrollerPosition > maxOffset)
                scrollerPosition = maxOffset;
            else
            {
                float sum = m_ScrollPanel.transform.localPosition.x + m_CurrentLevel.transform.localPosition.x + Screen.width;
                if (sum > totalWidth)
                    scrollerPosition += sum - totalWidth;
            }
                
        m_ScrollPanel.transform.localPosition = new Vector3(scrollerPosition, 0,0);
        // The clip range is offset by the negative of the panel's shift so the clipped area stays
        // over the visible screen.
        panel.clipRange = new Vector4(-scrollerPosition, 0, Screen.width, Screen.height);
    }

    /// <summary>
    /// The level number comes from the button's name. With zero or less energy, the refill popup
    /// opens instead.
    /// </summary>
    void LevelOnSelect(GameObject go)
    {
        if (PlayerProfile.CurrentEnergyPoints<=0)
        {
            m_PopUpWindow.gameObject.SetActive(true);
            m_PopUpWindow.Show("You ran out of energy. Refill to continue.", PopUpType.StandardPopup, null);
            return;
        }

        GameManager.Instance.m_CurrentGamePlayLevelNumber = Convert.ToInt32(go.name);
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("SingleplayerLobby", true);
    }

    /// <summary>
    /// Same as LevelOnSelect, but plays the level ZoneManager holds as current.
    /// </summary>
    void CurrentLevelOnSelect(GameObject go)
    {
        if (PlayerProfile.CurrentEnergyPoints <= 0)
        {
            m_PopUpWindow.gameObject.SetActive(true);
            m_PopUpWindow.Show("You ran out of energy. Refill to continue.", PopUpType.StandardPopup, null);
            return;
        }

        GameManager.Instance.m_CurrentGamePlayLevelNumber = ZoneManager.CurrentLevelNumber;
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("SingleplayerLobby", true);
    }
    #endregion

    #region Private methods


    private void PopulateMap()
    {
    }

    void BackButtonClicked(GameObject go)
    {
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PopScene(false);
    }
    /// <summary>
    /// One step of the marker's walk. It moves to the next waypoint named
    /// "&lt;level&gt;_waypoint_&lt;n&gt;" if one exists, otherwise to the level node itself, which
    /// resets the waypoint counter. m_NewUnlockedLevel is the current level's node, set in Start.
    /// </summary>
    void MoveCurrentLevel()
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this component.
        CancelInvoke();
        // Move the current level marker to appropriate level
        int currentLevel = ZoneManager.CurrentLevelNumber;
        
        
        if (currentLevel != Convert.ToInt32(m_NewUnlockedLevel.name))
        {
            int newLevel = currentLevel + 1;
            
            
            Vector3 newTarget;
            Transform levelNode = null;
            //  if non - important waypoint exists, move to waypoint
            Transform waypoint = m_MapContainer.FindChild(newLevel + "_waypoint_" + m_iWayPointIndex);
            // A waypoint the marker already sits on is skipped, and the target falls through to
            // the level node.
            if (waypoint && m_CurrentLevel.transform.localPosition != waypoint.localPosition)
            {
                newTarget = waypoint.localPosition;
                m_iWayPointIndex++;
            }
            else
            {
                // else move to actual level number
                levelNode = m_MapContainer.FindChild(newLevel.ToString());
                // The node named by the bare level number must exist, or this dereference throws.
                newTarget = levelNode.localPosition;
            }
            float distance = Vector3.Distance(m_CurrentLevel.transform.localPosition,newTarget);
            // Speed is 120 units per second: a 240-unit gap takes 2 seconds.
            float duration = distance / 120f;
                        
            TweenPosition tweenPos = m_CurrentLevel.GetComponent<TweenPosition>();
            // The tween is reset before its endpoints change, so each leg plays from the marker's
            // current position.
            tweenPos.ResetToBeginning();
            tweenPos.duration = duration;
            tweenPos.from = m_CurrentLevel.transform.localPosition;
            tweenPos.to = newTarget;
            tweenPos.Play(true);

            if (levelNode != null)
            {
                m_iWayPointIndex = 1;
            }
                
        }        
    }

    void CurrentLevelMoveFinished()
    {
        int currentLevel = ZoneManager.CurrentLevelNumber;
        // Starts the next leg only while the level still differs from the chosen node.
        if (currentLevel != Convert.ToInt32(m_NewUnlockedLevel.name))
        {
            
            MoveCurrentLevel();
        }
    }

   void OnCancelClicked(string message)
    {
        m_PopUpWindow.gameObject.SetActive(false);
    }

    void OnOkClicked(string message)
    {
        // Only the exact energy message shown by the two select handlers triggers a refill. The
        // energy display is then refreshed.
        if (message == "You ran out of energy. Refill to continue.")
        {
            PlayerProfile.RefillEnergy();
            m_EnergyManager.Refresh();
            m_PopUpWindow.gameObject.SetActive(false);
        }
        
    }

    #endregion

    #endregion
}

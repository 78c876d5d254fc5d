/*
 * Menu screen where the player picks single-player or multiplayer before a scene is pushed. The
 * isPlayNJDashVedio flag sets the zone needed to unlock multiplayer, decides whether the network
 * and lock checks run, and picks which scene multiplayer opens.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModeSection : MonoBehaviour
{
    public GameObject m_SinglePlayerButton;
    public GameObject m_MultiPlayerButton;
    public GameObject m_GameModeSelectionGroup;
    public GameObject m_DoneButton;
    public GameObject m_BackButton;
    public UILabel m_UnlockLabel;
    public HudBarScript m_Hud;
    public PopUp m_PopUpWindow;
    /// <summary>
    /// Set in Start only when isPlayNJDashVedio is false; otherwise it stays false.
    /// </summary>
    bool m_bNotConnected = false;

    private int _MinimumZoneForMultiplayer;

    bool isPlayNJDashVedio = true;

    /// <summary>
    /// With isPlayNJDashVedio true, the minimum is 1, the button sprite is never changed, and
    /// m_bNotConnected stays false.
    /// </summary>
    void Start()
    {
        if(isPlayNJDashVedio)
        {
            _MinimumZoneForMultiplayer = 1;
        }
        else
        {
            _MinimumZoneForMultiplayer = 3;
        }
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
        UIEventListener.Get(m_SinglePlayerButton).onClick += SinglePlayerClicked;
        UIEventListener.Get(m_MultiPlayerButton).onClick += MultiPlayerclicked;
        UIEventListener.Get(m_BackButton).onClick += BackButtonClicked;

        if (!isPlayNJDashVedio)
        {
            // Any reachability other than local area network counts as not connected, including
            // carrier data.
            if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                m_MultiPlayerButton.GetComponentInChildren<UISprite>().spriteName = "multiplayernowifi";
                m_bNotConnected = true;
            }
            else
            {
                if (ZoneManager.CurrentZoneNumber < _MinimumZoneForMultiplayer)
                {
                    m_MultiPlayerButton.GetComponentInChildren<UISprite>().spriteName = "MultiplayerLocked";
                    m_UnlockLabel.gameObject.SetActive(true);
                }
                else
                {
                    m_UnlockLabel.gameObject.SetActive(false);
                }
            }
        }

        m_Hud.Refresh();
    }

    void BackButtonClicked(GameObject go)
    {
        SceneManager.PopScene(false);
    }
    void SinglePlayerClicked(GameObject go)
    {
        GameManager.Instance.m_GameMode = GameMode.SinglePlayer;
        GameManager.Instance.ChangeGameState(GameState.Menu);
        SceneManager.PushScene("ZoneSelectionScene", true);
    }
    void MultiPlayerclicked(GameObject go)
    {
        // A zone below the minimum logs the tap as "Inactive" and does nothing else. For example,
        // zone 2 is below 3.
        if (ZoneManager.CurrentZoneNumber < _MinimumZoneForMultiplayer)
        {
            GameEvents.LogEvent("Multiplayer-Button-Tapped", new Dictionary<string, string>() { { "ST", "Inactive" } });
            return;
        }

        GameEvents.LogEvent("Multiplayer-Button-Tapped", new Dictionary<string, string>() { { "ST", "Active" } });

        // Shows a message instead of changing state.
        if (m_bNotConnected == true)
        {
            m_PopUpWindow.Show("Network not available", PopUpType.MessagePopup, null);
            return;
        }
        GameManager.Instance.m_GameMode = GameMode.Multiplayer;
        GameManager.Instance.ChangeGameState(GameState.Menu);

        if (isPlayNJDashVedio)
        {
            SceneManager.PushScene("MoviePlayerScene", true);
        }
        else
        {
            SceneManager.PushScene("MultiplayerGameCreation", true);
        }
    }

    void OnOkClicked(string message)
    {
        m_PopUpWindow.Close();
    }

    void OnCancelClicked(string message)
    {
    }
}

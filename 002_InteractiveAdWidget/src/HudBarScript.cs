/*
 * Shows the player's coins, trophies, gems, energy, name and avatar in a top bar, lays those
 * widgets out in a row, and turns taps on the player panel or add button into scene changes. Start
 * subscribes to the "REFRESH_HUD" message, wires both click targets to the same handler and runs
 * the layout once. Refresh copies PlayerProfile values into the labels. A tap either pushes the
 * character store or, once ShowMapIcon has switched the button to a map icon, logs an event and
 * pops back to zone selection; after DisableHud, taps do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudBarScript : MonoBehaviour
{
    public bool m_IncludeBackButton = true;
    public GameObject m_BackgroundTexture;
    public GameObject m_PlayerHud;
    public GameObject m_GemsHud;
    public GameObject m_TropyHud;
    public EnergyBarScript m_energyBar;
    public GameObject m_CoindHud;
    /// <summary>
    /// Used only to total the widths that the layout spreads across the bar.
    /// </summary>
    public List<GameObject> m_HudWidgets;

    public UILabel m_CoinsCount;
    public UILabel m_TrophiesCount;
    public UILabel m_GemsCount;

    public GameObject m_PlayerHudBG;
    public GameObject m_PlayerAvatar;
    public GameObject m_PlayerName;

    public GameObject m_BackButton;

    void Start()
    {
        Messenger.AddListener<string>("REFRESH_HUD", RefreshHud);
        UIEventListener.Get(m_PlayerHudBG).onClick += LoadMyCharactersScene;
        UIEventListener.Get(m_AddButton).onClick += LoadMyCharactersScene;
        AdjustHudAlignment();
    }

    void AdjustHudAlignment()
    {
        // The gap between widgets is worked out from the background sprite's width, so that width
        // must be final before Start runs.
        Vector3 bgSize = new Vector3(m_BackgroundTexture.GetComponent<UISprite>().width, m_BackgroundTexture.GetComponent<UISprite>().height, 1f);
        UISprite avatarSprite = m_PlayerAvatar.GetComponent<UISprite>();
        avatarSprite.MakePixelPerfect();
        // Shrinks the avatar to 60% of its pixel-perfect size, truncated by the int cast: 100x81
        // becomes 60x48.
        avatarSprite.GetComponent<UISprite>().width = (int)(avatarSprite.GetComponent<UISprite>().width * 0.6f);
        avatarSprite.GetComponent<UISprite>().height = (int)(avatarSprite.GetComponent<UISprite>().height * 0.6f);

        // Leaves room for two back-button widths. For example, a 1000-wide background with a
        // 50-wide button leaves 900.
        float availableLength = bgSize.x - m_BackButton.GetComponentInChildren<UISprite>().width * 2;
        float totalLengthOccupied = 0.0f;
        for (int i = 0; i < m_HudWidgets.Count; i++)
        {
            totalLengthOccupied += NGUIMath.CalculateRelativeWidgetBounds(m_HudWidgets[i].transform).extents.x * 2;
        }
        // The free space is split into six equal gaps. With 900 available and 600 occupied, each
        // gap is 50.
        float singlewidgetSpace = (availableLength - totalLengthOccupied) / 6;
        // The player panel starts left of zero by its own width plus the add button's width.
        // Widths 200 and 40 put it at -240.
        float localPos = -1f * (NGUIMath.CalculateRelativeWidgetBounds(m_PlayerHud.transform).extents.x * 2 + NGUIMath.CalculateRelativeWidgetBounds(m_AddButton.transform).extents.x * 2);
        m_PlayerHud.transform.localPosition = new Vector3(localPos, m_PlayerHud.transform.localPosition.y, m_PlayerHud.transform.localPosition.z);
        // Each next widget goes further left by one gap plus its own width. An energy bar 100 wide
        // lands at -240-50-100 = -390.
        localPos = localPos - singlewidgetSpace - NGUIMath.CalculateRelativeWidgetBounds(m_energyBar.transform).extents.x * 2;
        m_energyBar.transform.localPosition = new Vector3(localPos, m_energyBar.transform.localPosition.y, m_energyBar.transform.localPosition.z);
        localPos = localPos - singlewidgetSpace - NGUIMath.CalculateRelativeWidgetBounds(m_GemsHud.transform).extents.x * 2;
        m_GemsHud.transform.localPosition = new Vector3(localPos, m_GemsHud.transform.localPosition.y, m_GemsHud.transform.localPosition.z);
        localPos = localPos - singlewidgetSpace - NGUIMath.CalculateRelativeWidgetBounds(m_TropyHud.transform).extents.x * 2;
        m_TropyHud.transform.localPosition = new Vector3(localPos, m_TropyHud.transform.localPosition.y, m_TropyHud.transform.localPosition.z);
        localPos = localPos - singlewidgetSpace - NGUIMath.CalculateRelativeWidgetBounds(m_CoindHud.transform).extents.x * 2;
        m_CoindHud.transform.localPosition = new Vector3(localPos, m_CoindHud.transform.localPosition.y, m_CoindHud.transform.localPosition.z);
    }

    public void Refresh()
    {
        m_CoinsCount.text = PlayerProfile.Coins.ToString();
        m_TrophiesCount.text = PlayerProfile.CurrentTrophies.ToString();
        m_GemsCount.text = PlayerProfile.CurrentGems.ToString();
        m_energyBar.Refresh();
        // The name and avatar are rebuilt only when either one differs from the profile, which
        // skips the resize work on most refreshes.
        if (m_PlayerName.GetComponent<UILabel>().text != PlayerProfile.PlayerName || m_PlayerAvatar.GetComponent<UISprite>().spriteName != PlayerProfile.CurrentCharacterName)
        {
            m_PlayerName.GetComponent<UILabel>().text = PlayerProfile.PlayerName;
            // An empty character name hides the avatar instead of showing a blank sprite.
            if (!string.IsNullOrEmpty(PlayerProfile.CurrentCharacterName))
            {
                m_PlayerAvatar.SetActive(true);
                m_PlayerAvatar.GetComponent<UISprite>().spriteName = PlayerProfile.CurrentCharacterName;
                UISprite avatarSprite = m_PlayerAvatar.GetComponent<UISprite>();
                avatarSprite.MakePixelPerfect();
                avatarSprite.GetComponent<UISprite>().width = (int)(avatarSprite.GetComponent<UISprite>().width * 0.6f);
                avatarSprite.GetComponent<UISprite>().height = (int)(avatarSprite.GetComponent<UISprite>().height * 0.6f);
            }
            else
            {
                m_PlayerAvatar.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The message argument is ignored; any REFRESH_HUD message triggers a full refresh.
    /// </summary>
    void RefreshHud(string arg1)
    {
        Refresh();
    }

    void LoadMyCharactersScene(GameObject go)
    {
        // Once DisableHud has run, both click targets stop responding, and nothing in this class
        // clears the flag.
        if (m_bIsDisabled)
            return;
        if (m_bIsShowingMap)
        {
            string _via = "GemsStore";
            // VIA records the store the player left from: CharStore inside StoreMyCharactersScene,
            // GemsStore anywhere else.
            if(SceneManager.CurrentScene == "StoreMyCharactersScene")
            {
                _via = "CharStore";
            }
            string _event = "Store-MapClicked";
            Dictionary<string, string> _params = new Dictionary<string, string>();
            _params.Add("VIA", _via);
            _params.Add("CL", PlayerProfile.CurrentCharacterLevel.ToString());
            _params.Add("GN", ZoneManager.TotalGamesPlayed.ToString());
            GameEvents.LogEvent(_event, _params);
            SceneManager.PopSceneTo("ZoneSelectionScene", true);
        }
        else
        {
            // The old entry is removed first so that the Add never meets an existing key.
            SceneManager.SceneAttributes.Remove("viaScene");
            SceneManager.SceneAttributes.Add("viaScene", "Map");
            SceneManager.PushScene("StoreMyCharactersScene", false);
            GameEvents.LogEvent("Map-PlayerTap");
        }
    }

    public void DisableHud()
    {
        m_bIsDisabled = true;
    }

    /// <summary>
    /// Set only by DisableHud.
    /// </summary>
    bool m_bIsDisabled = false;
    /// <summary>
    /// Chooses the branch taken by LoadMyCharactersScene. ShowMapIcon sets it, and nothing here
    /// resets it.
    /// </summary>
    bool m_bIsShowingMap = false;

    public GameObject m_AddButton;

    public void ShowMapIcon()
    {
        m_bIsShowingMap = true;
        UIImageButton imageButton = m_AddButton.GetComponent<UIImageButton>();
        // All four button states get the same sprite, so hover and press do not change the look.
        // The child sprite is also set directly so the new icon shows at once.
        imageButton.normalSprite = "hud_map_icon";
        imageButton.hoverSprite = "hud_map_icon";
        imageButton.pressedSprite = "hud_map_icon";
        imageButton.disabledSprite = "hud_map_icon";
        m_AddButton.GetComponentInChildren<UISprite>().spriteName = "hud_map_icon";
    }
}

/*
 * Store hub scene. On Start it wires up three buttons, refreshes the HUD and logs that the store
 * was shown. The buttons push the characters scene or the in-app items scene, and back pops this
 * one.
 */
using UnityEngine;

public class StoreFrontScene : MonoBehaviour
{

    public GameObject m_CharactersButton;
    public GameObject m_ResourcesButton;
    public GameObject m_BackButton;
    
    public HudBarScript m_Hud;

    // Use this for initialization
    void Start ()
    {
        UIEventListener.Get(m_CharactersButton).onClick += CharactersOnTap;
        UIEventListener.Get(m_ResourcesButton).onClick += ResourcesOnTap;
        UIEventListener.Get(m_BackButton).onClick += BackButtonOnTap;
        m_Hud.Refresh();

        GameEvents.LogEvent("Shop-aStoreShown");
	}
	
    void CharactersOnTap(GameObject go)
    {
        SceneManager.PushScene("StoreMyCharactersScene", false);
    }

    void ResourcesOnTap(GameObject go)
    {
        SceneManager.PushScene("StoreInAppItemsScene", false);
    }

    private void BackButtonOnTap(GameObject go)
    {
        SceneManager.PopScene(false);

        print("Back button pressed");
    }
}

/*
 * Gem store scene. Start wires up the back and success buttons, makes this object the PopUp's
 * listener, requests product data and schedules PopulateScreen, which fills a draggable panel from
 * Store.Items. In the editor, selecting an item asks for confirmation and grants the gems locally
 * through OnPurchaseConfirm. On a device, the purchase goes through Store.Purchase with
 * OnInAppPurchaseDone as the callback. m_SelectedInAppItem holds the tapped item from selection
 * until that handler finishes, and the handlers then clear it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreInAppItemsScene : MonoBehaviour
{
    public HudBarScript m_Hud;
    public PopUp m_Popup;

    public UIGrid m_ItemsGrid;
    public GameObject m_InAppItemPrefab;

    public UIPanel m_ClippedPanel;
    public JuneDragablePanel m_ItemsDragablePanel;

    public GameObject m_BackButton;
    public GameObject m_BackgroundTexture;
    List<GameObject> m_ItemDetailsList;
    Vector3 m_ScreenSize;

    StoreUIInAppItemDetails m_SelectedInAppItem;
    public AudioClip m_InAppSound;

    //Success Popup
    public GameObject m_PurchaseSuccessPopup;
    public UILabel m_SuccessMessageLabel;
    public UISprite m_PurchasedItemIcon;
    public GameObject m_SuccessPopupButton;

    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(m_BackButton).onClick += BackButtonOnTap;
        UIEventListener.Get(m_SuccessPopupButton).onClick += ConfirmationButtonOnTap;

        // PopUp calls back by SendMessage on this object, so these strings must match method names
        // in this class: "OnPopupCancel" for cancel, and an OK name set for each popup.
        m_Popup.m_ListenerObject = gameObject;
        m_Popup.m_sCancelFunctionName = "OnPopupCancel";

        Invoke("PopulateScreen", 0.05f);
        m_Hud.Refresh();

        InAppPurchaseManager.Instance.RequestProductData();

        // Every log in this scene reads the "viaScene" attribute, which
        // OfferPopupScript.SetSceneAttributes is one place that stores.
        GameEvents.LogEvent("Shop-a2aGemsStoreShown", new Dictionary<string, string> {
            { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }
        });
    }

    void PopulateScreen()
    {
        CancelInvoke("PopulateScreen");
        
        m_ScreenSize = new Vector3(m_BackgroundTexture.GetComponent<UISprite>().width,
                                   m_BackgroundTexture.GetComponent<UISprite>().height,
                                   1);

        // The clip area covers the background's full width and 80% of its height, so a 1024 by 768
        // background gives (0, 0, 1024, 614.4).
        m_ClippedPanel.clipRange = new Vector4(0, 0, m_ScreenSize.x, m_ScreenSize.y * 0.8f);

        m_ItemDetailsList = new List<GameObject>();
        m_ItemsDragablePanel.Populate<StoreItem>(
            m_InAppItemPrefab, 
            OnInAppItemSelected, 
            Store.Items, 
            JuneDragablePanel.PopulateInAppItemDetails,
            m_ItemDetailsList);
    }

    private void BackButtonOnTap(GameObject go)
    {
        // Go back to the previous scene
        SceneManager.PopScene(false);
    }

    void OnInAppItemSelected(GameObject go)
    {
        m_SelectedInAppItem = go.GetComponent<StoreUIInAppItemDetails>();

        // In the editor no store is called: the popup's OK triggers OnPurchaseConfirm, which adds
        // the gems directly.
        if (Application.isEditor)
        {
            Util.Log("InAppItem selected - isEditor"); 
            var message = "Purchase " + 
                      m_SelectedInAppItem.m_StoreItem.Quantity + 
                      " Gems for $" + 
                      m_SelectedInAppItem.m_StoreItem.CurrentPrice;
            m_Popup.m_sOkFunctionName = "OnPurchaseConfirm";
            m_Popup.Show(message, PopUpType.StandardPopup);
        }
        else
        {
            // Check if internet reachable.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The selection is cleared, and the method returns before the tap log, which reads
                // m_SelectedInAppItem.
                m_SelectedInAppItem = null;
                m_Popup.m_sOkFunctionName = "OnPopupCancel";
                m_Popup.Show("No Internet!\n\nPlease check your internet settings and try again later.", PopUpType.MessagePopup);
                return;
            }
           
            Store.Purchase(m_SelectedInAppItem.m_StoreItem, OnInAppPurchaseDone);
        }
        GameEvents.LogEvent("Shop-c1{0}-aTap", m_SelectedInAppItem.m_StoreItem.Name, 
            new Dictionary<string, string>
            {
                { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }
            });
    }

    void OnPurchaseConfirm()
    {
        // Adds the item's quantity to PlayerProfile.CurrentGems, so buying 100 gems on a 50-gem
        // balance leaves 150.
        PlayerProfile.CurrentGems += m_SelectedInAppItem.m_StoreItem.Quantity;
        m_Hud.Refresh();
        if (GameManager.Instance.m_bSoundFXOn)
            GetComponent<AudioSource>().PlayOneShot(m_InAppSound);

        // The confirmation popup closes before the success popup opens, and the selection is
        // cleared only after the message and icon have been read from it.
        OnPopupCancel();

        //Hide current popup and show success popup.
        m_SuccessMessageLabel.text = string.Format("Congratulations! You successfully purchased {0} gems!", m_SelectedInAppItem.m_StoreItem.Quantity);
        m_PurchasedItemIcon.spriteName = m_SelectedInAppItem.m_StoreItem.Image;
        m_PurchasedItemIcon.MakePixelPerfect();
        m_PurchaseSuccessPopup.SetActive(true);

        m_SelectedInAppItem = null;
    }

    void OnPopupCancel()
    {
        m_Popup.Close();
    }

    void ConfirmationButtonOnTap(GameObject go)
    {
        m_PurchaseSuccessPopup.SetActive(false);
    }

    void OnInAppPurchaseDone(PurchaseStatus status) 
    {
        if (status == PurchaseStatus.Success)
        {
            // Only the HUD is refreshed here; this method does not change
            // PlayerProfile.CurrentGems itself.
            m_Hud.Refresh();
            if (GameManager.Instance.m_bSoundFXOn)
                GetComponent<AudioSource>().PlayOneShot(m_InAppSound);

            m_SuccessMessageLabel.text = string.Format("Congratulations! You successfully purchased {0} gems!", m_SelectedInAppItem.m_StoreItem.Quantity);
            m_PurchasedItemIcon.spriteName = m_SelectedInAppItem.m_StoreItem.Image;
            m_PurchasedItemIcon.MakePixelPerfect();
            m_PurchaseSuccessPopup.SetActive(true);

            GameEvents.LogEvent("Shop-c1{0}-dSuccess", m_SelectedInAppItem.m_StoreItem.Name,
                new Dictionary<string, string>
                {
                    { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }
                });
        }
        else if (status == PurchaseStatus.Failure)
        {
            // Failure and cancellation both increase Store.GemsPurchaseCancelCount, but only
            // failure shows a message.
            Store.GemsPurchaseCancelCount++;
            m_Popup.m_sOkFunctionName = "OnPopupCancel";
            m_Popup.Show("We cannot connect to the Store at the moment.\nPlease try again in a bit.", PopUpType.MessagePopup);
            GameEvents.LogEvent("Shop-c1{0}-eFailure", m_SelectedInAppItem.m_StoreItem.Name,
                new Dictionary<string, string>
                {
                    { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }
                });
        }
        else if (status == PurchaseStatus.Cancelled)
        {
            Store.GemsPurchaseCancelCount++;
            GameEvents.LogEvent("Shop-c1{0}-cCancel", m_SelectedInAppItem.m_StoreItem.Name,
                new Dictionary<string, string>
                {
                    { "VIA", SceneManager.SceneAttributes["viaScene"].ToString() }
                });
        }
        
        // Cleared for every status, after the logs above have read the item name.
        m_SelectedInAppItem = null;
    }

    void handleTimeOut()
    {
        // Cancels any pending "handleTimeOut" invoke and hides the Etcetera progress dialog.
        CancelInvoke("handleTimeOut");
        Etcetera.HideProgressDialog();
    }
}

/*
 * Runs the popup that offers a character in return for a Facebook action. ShowOffer reads
 * OfferManager.ValidOffer, fills in the sprite, name and description, keeps the offer in
 * _OfferItem and shows the login or the invite button to match its type. ShowOffer must run before
 * either button is tapped, since both tap handlers use _OfferItem. A tap shows the loader and
 * turns off the close button's collider until the Facebook callback returns. On success the code
 * stores scene attributes, consumes the offer and, through ShowUnlockedCharacter, pushes the
 * owned-characters store scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfferPopupScript : MonoBehaviour
{
    public ZoneSelectionScene m_Target;
    public UISprite m_CharacterSprite;
    public UILabel m_CharacterName;
    public UILabel m_CharacterStatus;
    public UILabel m_Message;

    public GameObject m_InviteFriendsButton;
    public GameObject m_FacebookLoginButton;
    public GameObject m_CloseButton;
    public GameObject m_Loader;
    public GameObject m_FacebookFriends;

    private OfferItem _OfferItem;

    private void Start()
    {
        UIEventListener.Get(m_CloseButton).onClick += CloseButtonOnTap;
        UIEventListener.Get(m_InviteFriendsButton).onClick += InviteFriendsOnTap;
        UIEventListener.Get(m_FacebookLoginButton).onClick += FacebookLoginOnTap;
    }

    public void ShowOffer()
    {
        var offer = OfferManager.ValidOffer;

        // Update character sprite with offer character
        m_CharacterSprite.spriteName = offer.CharacterToOffer.CharacterAtlas;

        // MakePixelPerfect resets the sprite to its native pixel scale, and then x and y are cut
        // to 80% of it, so a 200 by 300 sprite ends up at 160 by 240 while z is unchanged.
        m_CharacterSprite.MakePixelPerfect();
        Vector3 spriteScale = m_CharacterSprite.transform.localScale;
        spriteScale.x *= 0.8f;
        spriteScale.y *= 0.8f;
        m_CharacterSprite.transform.localScale = spriteScale;

        m_CharacterName.text = offer.CharacterNameToOffer;
        _OfferItem = offer;

        // Update message text.
        m_Message.text = offer.Description;
        
        // Any other offer type leaves both buttons in the state they already had.
        if (offer.Type == OfferType.FacebookLogin)
        {
            m_FacebookLoginButton.SetActive(true);
            m_InviteFriendsButton.SetActive(false);
        }
        else if (offer.Type == OfferType.FacebookInvite)
        {
            m_FacebookLoginButton.SetActive(false);
            m_InviteFriendsButton.SetActive(true);
        }
        
    }

    private void CloseButtonOnTap(GameObject go)
    {
        // DestroyObject removes the object only after the current update, so deactivating it first
        // hides it at once.
        gameObject.SetActive(false);
        DestroyObject(gameObject);
    }

    private void InviteFriendsOnTap(GameObject go)
    {
        m_Loader.active = true;
        m_CloseButton.GetComponent<BoxCollider>().enabled = false;

        // The callback below captures this flag. It turns true only when at least 3 friends were
        // invited and the offer has a character, so 2 invites lead to the failure message.
        bool status = false;

        Util.Log("[OfferPopup] Calling invite dialog");
        GameManager.Instance.Facebook.ShowInviteDialog((friends) => {
            Util.Log("[OfferPopup] Invited - " + (friends != null ? friends.Count : 0)); 
            if (friends != null && friends.Count >= 3)
            {
                var character = _OfferItem.CharacterToOffer;
                if (character != null)
                {
                    Util.Log("[OfferPopup] Adding '" + character.Name + "' to inventory");

                    SetSceneAttributes();
                    _OfferItem.ConsumeOffer();

                    status = true;
                }

                // Logged for every result of 3 or more invites, carrying the count, whether or not
                // a character was found.
                GameEvents.LogEvent("Offer-Invite-Success", new Dictionary<string, string> { { "IS", friends.Count.ToString() } });
            }

            // Runs for every callback result, including a null friend list, and restores the
            // loader and the close button.
            ShowUnlockedCharacter(status);
        });

        GameEvents.LogEvent("Offer-Invite-Button-Tap");
    }

    private void FacebookLoginOnTap(GameObject go)
    {
        m_Loader.active = true;
        m_CloseButton.GetComponent<BoxCollider>().enabled = false;

        GameManager.Instance.Facebook.Login(FacebookOnLogin);
        GameEvents.LogEvent("Offer-FB-Button-Tap");
    }

    private void FacebookOnLogin(FacebookAuthStatus status, IDictionary<string, object> profile)
    {
        // enable close button
        m_CloseButton.GetComponent<BoxCollider>().enabled = true;
        // Hide loader.
        m_Loader.active = false;

        // The loader and close button are restored before any status is checked, and the
        // AlreadyExists branch does nothing when m_Target is null.
        if (status == FacebookAuthStatus.Success)
        {
            // Connected Sucessfully
            m_FacebookLoginButton.gameObject.SetActive(false);
            SetSceneAttributes();
            _OfferItem.ConsumeOffer();

            ShowUnlockedCharacter(true);

            GameEvents.LogEvent("Offer-Login-Success", new Dictionary<string, string>());
            GameEvents.LogEvent("FBLogin-Connect", new Dictionary<string, string> { { "VIA", "Offer" } });
        }
        else if (status == FacebookAuthStatus.AlreadyExists)
        {
            // Profile already existes with this facebook id.
            if (m_Target != null)
            {
                // The offer is consumed before the profile goes to the scene's override popup.
                // CloseButtonOnTap ignores its argument, so passing null just closes and destroys
                // this popup.
                _OfferItem.ConsumeOffer();

                m_Target.ShowPlayerProfileOverridePopup(profile);
                CloseButtonOnTap(null);
            }
        }
        else if (status == FacebookAuthStatus.Failed)
        {
            // Shows the login button again so the player can retry.
            m_FacebookLoginButton.gameObject.SetActive(true);
            m_InviteFriendsButton.SetActive(false);
            GameEvents.LogEvent("FBLogin-Cancel", new Dictionary<string, string> { { "VIA", "Offer" } });
        }
    }

    private void SetSceneAttributes()
    {
        // Each key is removed before it is added, so the stored values always belong to this
        // offer: "Offer" as the source scene and the character's atlas sprite name.
        SceneManager.SceneAttributes.Remove("viaScene");
        SceneManager.SceneAttributes.Remove("characterName");

        SceneManager.SceneAttributes.Add("viaScene", "Offer");
        SceneManager.SceneAttributes.Add("characterName", _OfferItem.CharacterToOffer.CharacterAtlas);
    }

    private void ShowUnlockedCharacter(bool status)
    {
        // Disable loader
        m_Loader.active = false;
        // Enable close button
        m_CloseButton.GetComponent<BoxCollider>().enabled = true;

        // The invite path and the login path both arrive here with true, so "Offer-Invite-Success"
        // is logged for either one.
        if (status)
        {
            // Success
            m_InviteFriendsButton.SetActive(false);
            m_CharacterStatus.text = "Unlocked";

            GameEvents.LogEvent("Offer-Invite-Success");

            SceneManager.PushScene("StoreMyCharactersScene", false);
        }
        else
        {
            // Fail
            m_InviteFriendsButton.SetActive(true);
            m_Message.text = "Invite at least 3 or more friends to avail this offer";
            GameEvents.LogEvent("Offer-Invite-Fail");
        }
    }
}

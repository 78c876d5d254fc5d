/*
 * Extends a scroll view so it can fill its grid child with one prefab instance per data element.
 * It also supplies static converters that copy a data object into an instance's components.
 * Populate instantiates each item under m_MainGrid, runs the converter, optionally records the
 * item in itemsList and repositions the grid. The static Populate* methods match the Action<T,
 * GameObject> converter signature, so callers pass one of them alongside the matching list.
 * ClearDraggablePanel empties the grid before it is filled again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class JuneDragablePanel : UIScrollView
{
    public Transform m_MainGrid;


    public void ClearDraggablePanel()
    {
        // Unity's Destroy is deferred, so the children stay in the hierarchy until the end of the
        // current frame.
        foreach (Transform child in m_MainGrid)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The prefab must carry JuneDragablePanelContent, or the handler assignment throws. Items are
    /// scaled to 0.8, and the grid is repositioned after every item, so n items cost n repositions.
    /// </summary>
    public void Populate<T>(GameObject m_ContentPrefab, Action<GameObject> clickHandler, List<T> list, Action<T, GameObject> converter, List<GameObject> itemsList = null)
    {
        foreach (T d in list)
        {
            GameObject cont = Instantiate(m_ContentPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            cont.transform.parent = m_MainGrid;
            cont.transform.localPosition = Vector3.zero;
            cont.GetComponent<JuneDragablePanelContent>().OnClickListener = clickHandler;
            cont.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

            // The converter runs after parenting and scaling, so it sees the item already placed
            // in the grid.
            converter.Invoke(d, cont);

            if (itemsList != null) itemsList.Add(cont);
            m_MainGrid.GetComponent<UIGrid>().Reposition();
        }
    }

    /// <summary>
    /// This overload adds no click handler and keeps unit scale. When target is given, it is handed
    /// to each item's StoreUICharacterDetails, if the item has one.
    /// </summary>
    public void Populate<T>(GameObject m_ContentPrefab, List<T> list, Action<T, GameObject> converter, List<GameObject> itemsList = null, GameObject target = null)
    {
        foreach (T d in list)
        {
            GameObject cont = Instantiate(m_ContentPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            cont.transform.parent = m_MainGrid;
            cont.transform.localPosition = Vector3.zero;
            cont.transform.localScale = Vector3.one;

            converter.Invoke(d, cont);

            if (itemsList != null) itemsList.Add(cont);

            if (target != null)
            {
                StoreUICharacterDetails characterDetails = cont.GetComponent<StoreUICharacterDetails>();
                if (characterDetails != null)
                {
                    characterDetails.m_Target = target;
                }
            }
            m_MainGrid.GetComponent<UIGrid>().Reposition();

        }
    }

    public static void PopulateInAppItemDetails(StoreItem storeItem, GameObject go)
    {
        // Names the item after its product id, so it can be found by that id in the hierarchy.
        go.name = storeItem.ProductId;
        StoreUIInAppItemDetails script = go.GetComponent<StoreUIInAppItemDetails>();
        script.m_StoreItem = storeItem;

        script.m_ItemIconSprite.spriteName = storeItem.Image;
        script.m_ItemIconSprite.MakePixelPerfect();

        script.m_HeaderLabel.text = storeItem.Description;
        script.m_QuantityLabel.text = storeItem.Quantity.ToString();
        // Puts a dollar sign in front of the default price, so 0.99 shows as "$0.99".
        script.m_PriceLabel.text = string.Format("${0}", storeItem._DefaultPrice);
    }

    public static void PopulateMyCharacters(Character character, GameObject go)
    {
        StoreUIMyCharacter script = go.GetComponent<StoreUIMyCharacter>();
        script.m_Character = character;
        script.m_CharacterSprite.spriteName = character.CharacterAtlas;
        script.m_CharacterSprite.MakePixelPerfect();
        // The character sprite is shown at 90% of its pixel-perfect size.
        script.m_CharacterSprite.width = (int)(script.m_CharacterSprite.width * 0.9f);
        script.m_CharacterSprite.height = (int)(script.m_CharacterSprite.height * 0.9f);
        script.m_AvatarName.text = character.Name;
        // The level sprite is chosen by name, so CurrentLevel 3 needs a sprite called "Level_3".
        script.m_Level.spriteName = string.Format("Level_{0}", character.CurrentLevel);
        // Locked characters show "Unlock", with a lock tag if they are gem-only and a new tag
        // otherwise.
        if (!character.IsPurchased)
        {
            script.m_Level.spriteName = string.Format("Level_{0}", character.CurrentLevel);
            script.m_StatusButtonBG.spriteName = "button";
            script.m_StatusLabel.text = "Unlock";
            if (character.IsOnlyGemPurchase)
            {
                script.m_BuySticker.spriteName = "tag_lock";
            }
            else
            {
                script.m_BuySticker.spriteName = "tag_new";
            }
        }
        else
        {
            // The current character is recognised by comparing names.
            if (PlayerProfile.CurrentCharacter.Name == character.Name)
            {
                script.m_BuySticker.spriteName = "tag_selected";
            }
            else
            {
                script.m_BuySticker.enabled = false;
            }
            // "Upgrade" takes priority over "Selected", even for the current character.
            if (character.IsUpgradeable)
            {
                script.m_StatusLabel.text = "Upgrade";
                script.m_StatusButtonBG.spriteName = "Button_orange";
            }
            else
            {
                script.m_StatusButtonBG.spriteName = "green_button";
                if (PlayerProfile.CurrentCharacter.Name == character.Name)
                {
                    script.m_StatusLabel.text = "Selected";
                }
                else
                {
                    script.m_StatusLabel.text = "Select";
                }
            }
        }
    }
    public static void PopulateAskForLives(FacebookFriend friend, GameObject go)
    {
        GiftItem giftItem = go.GetComponent<GiftItem>();

        giftItem.m_FriendsName.text = friend.Name;
        giftItem.m_ProfilePic.GetComponent<ImageDownloader>().ShowImageFromURL(friend.ImageURL);
        giftItem.m_FacebookFriend = friend;

        // Hides the details label and moves the name 12 units lower in its place. PopulateGifts
        // turns the details label back on but does not move the name back.
        giftItem.m_Details.gameObject.SetActive(false);
        Vector3 nameLocalPos = giftItem.m_FriendsName.cachedTransform.localPosition;
        giftItem.m_FriendsName.cachedTransform.localPosition = new Vector3(nameLocalPos.x, nameLocalPos.y-12f, nameLocalPos.z);
    }
    public static void PopulateGifts(Gift gift, GameObject go)
    {
        GiftItem giftItem = go.GetComponent<GiftItem>();

        giftItem.m_FriendsName.text = gift.Name;
        giftItem.m_ProfilePic.GetComponent<ImageDownloader>().ShowImageFromURL( gift.FacebookPicture);
        giftItem.m_Gift = gift;

        giftItem.m_Details.gameObject.SetActive(true);
        giftItem.m_Details.text = gift.GiftPrompt;
    }

    public static void PopulateMapThumbnail(LevelInfo levelInfo, GameObject go)
    {
        go.name = levelInfo.LevelNumber.ToString();
        UISprite sprite = go.GetComponentInChildren<UISprite>();
        // Matches substrings in a fixed order, and the first match wins. A map name containing
        // none of the three leaves the prefab's sprite unchanged.
        if (levelInfo.MapName.Contains("Woodland"))
        {
            sprite.spriteName = "woodland_island";
        }
        else if (levelInfo.MapName.Contains("Polaris"))
        {
            sprite.spriteName = "snow_island";
        }
        else if (levelInfo.MapName.Contains("Downtown"))
        {
            sprite.spriteName = "dessert_island";
        }
    }

    public static void PopulateFriendsScore(FacebookFriend friend, GameObject go)
    {
        FriendsCornerScoreItem friendsCornerScoreItem = go.GetComponent<FriendsCornerScoreItem>();

        friendsCornerScoreItem.ShowScoreFor(friend);
    }

    public static void PopulateLeaderboard(Leaderboard[] leaderboards, GameObject go)
    {
        FriendListItem[] friendListItems = go.GetComponentsInChildren<FriendListItem>();

        int maxRank = 0;

        // The slot count comes from the first non-null entry's NoOfLevels. It stays 3 if every
        // entry is null or the array is empty.
        int slots = 3;
        for (int i = 0; i < leaderboards.Length; i++)
        {
            if (leaderboards[i] != null)
            {
                slots = leaderboards[i].NoOfLevels;
                break;
            }
        }
        // Both arrays must hold at least slots entries, or the indexing throws.
        for (int i = 0; i < slots; i++)
        {
            FriendListItem friendListItem = friendListItems[i];

            if (null != friendListItem)
            {
                // A null entry hides its slot. Entries [null, A(NoOfLevels 4, Row 7), B(Row 3),
                // null] show A and B in slots 1 and 2 and give rank 7.
                if (leaderboards[i] != null)
                {
                    // The best time is rounded to two places, so 12.3456 shows as "12.35".
                    friendListItem.m_Time.GetComponent<UILabel>().text = string.Format("{0}", Math.Round(leaderboards[i].BestTime, 2));
                    friendListItem.ShowStars(leaderboards[i].ChallengesCount);
                    friendListItem.m_ProfilePic.GetComponent<ImageDownloader>().ShowImageFromURL(leaderboards[i].FacebookPicture);
                    if (maxRank < leaderboards[i].Row)
                    {
                        maxRank = leaderboards[i].Row;
                    }
                    friendListItem.gameObject.SetActive(true);
                }
                else
                {
                    friendListItem.gameObject.SetActive(false);
                }
            }
        }
        // The rank label shows the highest Row among the non-null entries, or 0 if there are none.
        go.GetComponentInChildren<LeaderboardRank>().Rank.text = maxRank.ToString();
    }
}

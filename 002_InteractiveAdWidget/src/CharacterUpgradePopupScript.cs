/*
 * Shows the player's own character beside the characters that meet a zone's minimum level, and
 * lets the player change avatar or continue into the level. ShowPopupForLevel must be called to
 * fill it. Continue stores the level in the GameManager fields that ChallengePopupScript reads,
 * then pushes the challenge scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterUpgradePopupScript : MonoBehaviour
{
    public UILabel m_MessageHeader;
    public UILabel m_MessageDetails;

    public GameObject m_CloseButton;
    public GameObject m_ChangeAvatar;
    public GameObject m_Continue;

    public UISprite m_MyCharacterSmall;
    public UISprite m_MyCharacterBig;

    public UISprite m_NewCharacter_01;
    public UISprite m_NewCharacter_02;

    /// <summary>
    /// Level passed to ShowPopupForLevel, kept for ContinueOnTap.
    /// </summary>
    LevelInfo m_SelectedLevel;

	void Start()
	{
        UIEventListener.Get( m_CloseButton ).onClick += CloseButtonOnTap;
        UIEventListener.Get( m_ChangeAvatar ).onClick += ChangeAvatarButtonOnTap;
        UIEventListener.Get( m_Continue ).onClick += ContinueOnTap;
	}

    public void ShowPopupForLevel( LevelInfo levelInfo )
    {
        m_SelectedLevel = levelInfo;

        m_MyCharacterSmall.spriteName = PlayerProfile.CurrentCharacterName;
        m_MyCharacterBig.spriteName = PlayerProfile.CurrentCharacterName;

        m_MyCharacterSmall.MakePixelPerfect();
        m_MyCharacterBig.MakePixelPerfect();

        // The small sprite is halved after the pixel-perfect resize, so 200 by 160 becomes 100 by
        // 80, with depth unchanged.
        Vector3 scale = m_MyCharacterSmall.cachedTransform.localScale;
        m_MyCharacterSmall.cachedTransform.localScale = new Vector3( scale.x * 0.5f, scale.y * 0.5f, scale.z );

        // At most two matching characters are shown. With one match the second slot is hidden, and
        // with none or a null list both slots are hidden.
        List< Character> characters = CharacterManager.GetCharactersWithLevel( levelInfo.Zone.MinimumCharacterLevel );
        Character character = null;

        if ( characters != null && characters.Count > 0 )
        {
            character = characters[ 0 ];
            m_NewCharacter_01.spriteName = character.CharacterAtlas;
            m_NewCharacter_01.MakePixelPerfect();

            if ( characters.Count > 1 )
            {
                character = characters[ 1 ];
                m_NewCharacter_02.spriteName = character.CharacterAtlas;
                m_NewCharacter_02.MakePixelPerfect();
            }
            else
            {
                m_NewCharacter_02.gameObject.SetActive( false );
            }
        }
        else
        {
            m_NewCharacter_01.gameObject.SetActive( false );
            m_NewCharacter_02.gameObject.SetActive( false );
        }



        // For zone 7 continue is hidden, and the change-avatar button moves to the horizontal
        // centre.
        if ( levelInfo.Zone.Number == 7 )
        {
            m_MessageHeader.text = string.Format( "Congratulations! Zone {0} unlocked!", levelInfo.Zone.Number );
            m_MessageDetails.text = string.Format( "You need an updated level {0} character to play this zone", levelInfo.Zone.MinimumCharacterLevel );

            m_Continue.SetActive( false );

            Vector3 newPos = m_ChangeAvatar.transform.localPosition;
            newPos.x = 0;
            m_ChangeAvatar.transform.localPosition = newPos;
        }

        // character holds the last one shown (the second when two exist), so the event reports
        // that character's coin price.
        if ( character != null )
            GameEvents.LogEvent( "Char UG PopupShown", new Dictionary<string, string>() { {"EN", character.Coins.ToString() } ,{"ET", "Coin" } } );
    }

    private void CloseButtonOnTap( GameObject go )
    {
        gameObject.SetActive( false );
        DestroyObject( gameObject );
    }

    private void ChangeAvatarButtonOnTap( GameObject go )
    {
        // Removing first keeps the Add from meeting an existing viaScene entry when this is tapped
        // again.
        SceneManager.SceneAttributes.Remove( "viaScene" );
        SceneManager.SceneAttributes.Add( "viaScene", "CharUpgrade" );
        SceneManager.PushScene( "StoreMyCharactersScene", false );
        GameEvents.LogEvent( "CharUpgrade-Upgrade" );
    }

    private void ContinueOnTap( GameObject go )
    {
        // Sets both the level number and the level info, which ChallengePopupScript reads when its
        // scene starts.
        GameManager.Instance.m_CurrentGamePlayLevelNumber   = m_SelectedLevel.LevelNumber;
        GameManager.Instance.m_CurrentLevel                 = m_SelectedLevel;
        SceneManager.PushScene( "ChallengeScene", false );

        GameEvents.LogEvent( "CharUpgrade-Continue" );
    }
}

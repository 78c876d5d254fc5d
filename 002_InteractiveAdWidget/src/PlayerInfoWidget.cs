/*
 * Lays out a player badge made of a name, a character sprite and a background stretched to fit.
 * Start fills in the profile values unless SetPlayerWidgetInfo has already supplied its own, and
 * SetPlayerWidgetInfo runs the layout again afterwards.
 */
using UnityEngine;

public class PlayerInfoWidget : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	    // The layout runs only when an object named GameManager exists in the scene.
	    if (GameObject.Find("GameManager") != null)
	    {
	        // Values given to SetPlayerWidgetInfo are kept in place of the profile's.
	        if (!m_bInfoSet)
	        {
	            m_PlayerName.text = PlayerProfile.PlayerName;
	            m_PlayerCharacter.spriteName = PlayerProfile.CurrentCharacterName;
	        }

	        // Calculate size of the widget.
            var widgetExtents = NGUIMath.CalculateRelativeWidgetBounds(transform);
	        Vector3 bgScale = m_NetworkBg.cachedTransform.localScale;
            // The background spans the widget's bounds plus 20 on each side, so an extents.x of
            // 100 gives an x scale of 240.
            m_NetworkBg.transform.localScale = new Vector3(widgetExtents.extents.x * 2 + 40,
                                                            bgScale.y,
                                                            bgScale.z);

	        // Calculate the character position.
	        var charPos = m_PlayerCharacter.cachedTransform.localPosition;
	        var x = -widgetExtents.extents.x;
            m_PlayerCharacter.cachedTransform.localPosition = new Vector3(x, charPos.y, charPos.z);

	        // Calculate player name position.
            var nameX = -(-1 * x - m_PlayerCharacter.cachedTransform.localScale.x - 10);
            var namePos = m_PlayerName.cachedTransform.localPosition;
            m_PlayerName.cachedTransform.localPosition = new Vector3(nameX, namePos.y, namePos.z);
	    }	    
	}
	
	public void SetPlayerWidgetInfo (string playerName, string characterName)
	{
        // An empty string keeps the current text or sprite.
        if (playerName != string.Empty)
        {
            m_PlayerName.text = playerName;
        }

	    if (characterName != string.Empty)
        {
            m_PlayerCharacter.spriteName = characterName;
        }

	    m_bInfoSet = true;
	    Start();
	}

    public UILabel m_PlayerName;
    public UISprite m_PlayerCharacter;
    public UISprite m_NetworkBg;

    private bool m_bInfoSet;
}

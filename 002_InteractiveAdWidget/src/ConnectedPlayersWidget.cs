/*
 * Serializable holder for one connected player's UI entry: a name label, a character sprite and a
 * particles object, plus an untyped source object.
 */
using UnityEngine;

[System.Serializable]
public class ConnectedPlayersWidget  {
	
	#region UIStuff
	
	public UILabel 		m_PlayerName;
	public UISprite		m_PlayerCharacter;
	public GameObject 	m_Particles;
   
    #endregion
    
    public object sourceObject;
}

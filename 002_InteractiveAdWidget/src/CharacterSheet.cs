/// <summary>
/// A character family and the name of its sprite collection, set on GameManager in the inspector.
/// </summary>
[System.Serializable]
public class CharacterSheet
{
	public string m_sCharacterFamily;
	public string m_CollectionName;
}

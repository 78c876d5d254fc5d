/*
 * Loads per-level character attributes from resources named AIAttributes1, AIAttributes2 and so
 * on, stopping at the first one that is missing or fails. Both static collections are filled
 * together by Load on first read. A list entry's position is its level minus one, and the
 * dictionary is keyed by resource name.
 */
using System;
using System.Collections.Generic;

public class CharacterAttributeManager
{
    private static readonly string ATTRIBUTE_RESOURCE_FORMAT = "AIAttributes{0}";
	private static Dictionary<string, CharacterAttribute> _Attributes;
	private static List<CharacterAttribute> _AllAttributes;
	
	public CharacterAttributeManager()
	{		
	}
	
	public static Dictionary<string, CharacterAttribute> Attributes
	{
		get
		{
			if (null == _Attributes)
			{
				Load();
			}
			
			return _Attributes;
		}
	}
	
	public static List<CharacterAttribute> AllAttributes
	{
		get
		{
			if (null == _AllAttributes)
			{
				Load();
			}
			
			return _AllAttributes;
		}
	}

	public static CharacterAttribute CurrentCharacterAttributes
	{
		get
		{
            return PlayerProfile.CurrentCharacter.CurrentAttributes;
		}
	}

    public static CharacterAttribute GetAttirbutesFromResource(string resourceName)
    {
        return Util.DeSerializeFromResource<CharacterAttribute>(resourceName);
    }

	/// <summary>
	/// Load replaces both collections each time, so calling it again rereads every resource from
	/// level 1.
	/// </summary>
	public static void Load()
	{
		_AllAttributes = new List<CharacterAttribute>();
		_Attributes = new Dictionary<string, CharacterAttribute>();

        int levelCounter = 1;
        bool shouldContinueReading = true;

        while (shouldContinueReading)
		{
			try
			{
                string resourceName = string.Format(ATTRIBUTE_RESOURCE_FORMAT, levelCounter);
                CharacterAttribute attributes = Util.DeSerializeFromResource<CharacterAttribute>(resourceName);

				// A null result or any exception ends the scan, so a gap in the numbering hides
				// all later levels.
				if (attributes != null)
                {
                    _Attributes.Add(resourceName, attributes);
					_AllAttributes.Add(attributes);
                    levelCounter++;
                }
                else
                {
                    shouldContinueReading = false;
                    break;
                }
			}
			catch (Exception)
			{
                shouldContinueReading = false;
                break;
			}
		}
	}
}

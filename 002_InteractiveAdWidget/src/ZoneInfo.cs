using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A zone of the world map, read from the "Zones" resource: its levels, the power table its races use and
/// the powers it brings in, which a race introduces once (LocalStorage "power_intro_shown_" and the number).
/// </summary>
public class ZoneInfo
{
	public int Number;
	public string Name;

	[XmlArray("Levels")]
	public List<LevelInfo> Levels = new List<LevelInfo>();

	[XmlArray("PowerDistribution")]
	public List<PowerStruct> PowerDistribution = new List<PowerStruct>();

	// The player's friends who are in this zone, as the game server last gave them.
	[XmlIgnore]
	public List<FacebookFriend> Friends = new List<FacebookFriend>();

	[XmlArray("Powers")]
	public List<PowerInfo> Powers = new List<PowerInfo>();

	[XmlIgnore]
	public bool PowerIntroShown
	{
		get { return LocalStorage.Instance.GetBool("power_intro_shown_" + Number); }
		set { LocalStorage.Instance.SetBool("power_intro_shown_" + Number, value); }
	}
}

using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// A zone of the world map, read from the "Zones" resource: its levels and the power table its races use.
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
}

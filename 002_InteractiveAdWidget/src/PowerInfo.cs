/// <summary>
/// A power as a zone introduces it, read with the zone from the "Zones" resource: its name, its icon's
/// sprite and what it does.
/// </summary>
public class PowerInfo
{
	public string Name;
	public string Image;
	public string Description;
}

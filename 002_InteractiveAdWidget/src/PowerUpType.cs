/// <summary>
/// The powers a racer can pick up; None is no power.
/// </summary>
public enum PowerUpType
{
	None,
	SuperRun,
	Egg,
	PortalGun,
	Shield,
	TimeFreeze,
	Trap
}

namespace DragonVale.Constants
{
	/// <summary>
	/// The dragons a player can race with in the dragon race.
	/// </summary>
	public enum DragonType
	{
		FireDragon,
		CopperDragon,
		PoisonDragon,
		ForgeDragon
	}
}

/// <summary>
/// Opens a level that is closed at first, for its gems; the level stays open (LocalStorage).
/// </summary>
public class LevelManager
{
	public const string UNLOCKED_LEVEL_KEY = "level_unlocked_";

	public static void UnLockLevelUsingGems(LevelInfo level)
	{
		PlayerProfile.CurrentGems -= level.GemsToUnlock;
		LocalStorage.Instance.SetBool(UNLOCKED_LEVEL_KEY + level.LevelNumber, true);
	}
}

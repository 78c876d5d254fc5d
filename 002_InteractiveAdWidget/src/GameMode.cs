/// <summary>
/// How a race is played: alone against AI, online, or a custom game.
/// </summary>
public enum GameMode
{
	SinglePlayer,
	Multiplayer,
	Custom
}

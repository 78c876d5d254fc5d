/// <summary>
/// What the game is doing; GameManager keeps the current state and starts or stops the menu music on a change.
/// </summary>
public enum GameState
{
	Menu,
	GamePlay,
	Pause,
	InteractiveNinjaAd,
	GhostPlay
}

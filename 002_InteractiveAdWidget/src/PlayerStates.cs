/// <summary>
/// The states a recorded racer can be in.
/// </summary>
public enum PlayerStates
{
	Run
}

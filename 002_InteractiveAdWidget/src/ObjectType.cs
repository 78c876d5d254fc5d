/// <summary>
/// What an AI decision point stands in front of.
/// </summary>
public enum ObjectType
{
	PowerUp,
	Jumper,
	JumpPoint
}

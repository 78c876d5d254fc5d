/// <summary>
/// Sent with the "Neutralize" message: the racer who used the time freeze.
/// </summary>
public class NeutralizerObject
{
	public PlayerController m_Player;
}

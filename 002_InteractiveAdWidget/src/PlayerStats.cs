/// <summary>
/// The player's running totals for the session.
/// </summary>
public class PlayerStats
{
	public int m_iTotalCoins;
	public int m_iTotalPointsScored;
}

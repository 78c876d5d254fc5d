/// <summary>
/// What was collected about one level during play.
/// </summary>
public class LevelStats
{
	public int m_iLevelNumber;
}

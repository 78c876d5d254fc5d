/// <summary>
/// One racer's place on the finishing podium.
/// </summary>
public class PodiumData
{
	public string m_sPlayerName;
	public string m_sFinishedTime;
	public int m_iFinishedPosition;
	public float m_fFinishedTimeFloat;
}

/// <summary>
/// A recorded position.
/// </summary>
[System.Serializable]
public class Position
{
	public float x;
	public float y;
	public float z;

	public Position(float x, float y, float z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
}

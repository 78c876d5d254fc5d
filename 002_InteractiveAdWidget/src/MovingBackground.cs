using UnityEngine;

/// <summary>
/// One background of a parallax level, chained end to end with the others of its level by
/// BackgroundManager. It drifts left at m_fSpeed while scrolling, and once its end point has passed
/// the left edge of the screen it asks the manager to move it behind the last one.
/// </summary>
public class MovingBackground : MonoBehaviour
{
	public int m_iParallaXLevel;
	public Transform m_EndOfBG;
	public float m_fSpeed;

	private bool m_bScrolling = true;

	void Update()
	{
		// Checked before moving, so a background moved behind the last one moves with it this frame.
		if (Camera.main.WorldToViewportPoint(m_EndOfBG.position).x < 0.0f)
		{
			BackgroundManager.instance.UpdateQueue(transform);
		}

		if (m_bScrolling)
		{
			transform.Translate(new Vector3(-m_fSpeed * Time.deltaTime, 0, 0));
		}
	}

	// The background before this one ends there, so this one starts there.
	public void GotTheEndPoint(Vector3 endPoint)
	{
		transform.position = endPoint;
		Rearrenge();
	}

	// Placed anew at the head or in the chain: it scrolls again.
	public void Rearrenge()
	{
		m_bScrolling = true;
	}

	void StopScrolling()
	{
		m_bScrolling = false;
	}
}

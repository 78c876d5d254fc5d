using UnityEngine;

/**
 * Renders an FPS counter on the screen.
 */
 
public class HUDFPS : MonoBehaviour
 {
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
 
	public float updateInterval = 0.5f;
	public UILabel m_FPSLabel;
	
	// Use this for initialization
	void  Start ()
	{
		timeleft = updateInterval;  
	}
	
 	// Update is called once per frame
	void  Update ()
	{
		timeleft -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale; a paused frame, with no time passing, adds 0.
		accum += Time.deltaTime > 0f ? Time.timeScale/Time.deltaTime : 0f;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 ) 
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			m_FPSLabel.text = System.String.Format("{0:F2} FPS",fps);
			
			// Colour bands: under 10 red, under 30 yellow, otherwise green.
			if(fps < 10)
				m_FPSLabel.material.color = Color.red;
			else if(fps < 30)
				m_FPSLabel.material.color = Color.yellow;
			else
				m_FPSLabel.material.color = Color.green;
			
			// Resets to the full interval, so time that ran past zero is dropped rather than
			// carried into the next interval.
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
 }

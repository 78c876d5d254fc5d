/*
 * Measures seconds since a "StartTimer" message. The message records how long has passed since
 * Awake, and FixedUpdate subtracts that offset from the time elapsed since Awake. For example,
 * with Awake at 2.0 and StartTimer at 5.0, at 9.25 the timer reads 7.25 − 3.0 = 4.25. Values are
 * rounded to two decimals, printed without trailing zeros.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour
{
    float m_fStartTime;
    float m_fRestSeconds;
    bool m_bStartCountDown;
    float countDownSeconds;
    private int n = 2;
    private int m = 3;
    string m_sCurrentTimeString = "00:00";
    public float m_fDecimalValue;
    public float m_fPlayerTime;
    /// <summary>
    /// Holds the most recently awakened timer.
    /// </summary>
    public static GameTimer instance;
	// Use this for initialization
	void Awake () 
    {
        m_fStartTime = Time.time;
        instance = this;
        m_fPlayerTime = 0;
        Messenger.AddListener<GameObject>("StartTimer", new Callback<GameObject>(StartTimer));
	}
	
	void FixedUpdate () 
    {
        if (m_bStartCountDown)
        {
            // Updated only on fixed steps, so the reading lags by up to one fixed step.
            float time = Time.time - m_fStartTime;
            m_fRestSeconds = time - countDownSeconds;
        }
	}
    public string GetCurrentTimeString()
    {
        return string.Format("{0}",System.Math.Round(m_fRestSeconds,2));
    }
    public float GetFloatValueTime()
    {
        return m_fRestSeconds;
    }
    public string ConvertTimeToString(float time)
    {
        return string.Format("{0}", System.Math.Round(time, 2));
    }
    public void StartTimer(GameObject go)
    {
        m_bStartCountDown = true;
        countDownSeconds = Time.time - m_fStartTime;
    }
    public void TakePlayeTimeSnapShot()
    {
        // Freezes the current reading for GetPlayerTimeString.
        m_fPlayerTime = m_fRestSeconds;
    }
    public string GetPlayerTimeString()
    {
        return string.Format("{0}", System.Math.Round(m_fPlayerTime, 2));
    }
}

/*
 * Shows the player's energy count and a countdown to the next refill point on two UI labels.
 * Refresh decides whether the countdown runs. Each frame, Update then either shows the time left,
 * or, once the refill time has passed, adds the earned points, moves the last played time on and
 * stops at the maximum.
 */
using System;
using UnityEngine;
public class EnergyManager : MonoBehaviour {
    public UILabel m_CurrentEnergyPoints;
    public UILabel m_Timer;
    private bool m_bNeedToUpdateEnergy; /* This variable marks if our main timer should be running. */
    private void Start()
    {
        Refresh();
    }

    private void Update()
    {
        // Update does nothing until Refresh finds energy below the maximum.
        if (m_bNeedToUpdateEnergy)
        {
            TimeSpan _Remaining = PlayerProfile.LastPlayedTime.AddMinutes(PlayerProfile.TimeToRefill) - System.DateTime.Now;
           
            if (_Remaining.TotalSeconds <= 0)
            {
                // E.g. TimeToRefill 10 with remaining -25 minutes: 2.5 truncates to 2, plus 1
                // gives 3 points, and LastPlayedTime moves 30 minutes on, leaving 5 minutes to the
                // next point.
                int energyStep = (int)Math.Abs(_Remaining.TotalMinutes / PlayerProfile.TimeToRefill) + 1;
                PlayerProfile.CurrentEnergyPoints += energyStep;
                // The last play time moves on by the whole periods counted, so partly elapsed time
                // counts toward the next point.
                PlayerProfile.LastPlayedTime = PlayerProfile.LastPlayedTime.AddMinutes(energyStep * PlayerProfile.TimeToRefill);
                m_CurrentEnergyPoints.text = PlayerProfile.CurrentEnergyPoints.ToString();
                // Points above the maximum are clipped back to it, and the countdown stops.
                if (PlayerProfile.CurrentEnergyPoints >= PlayerProfile.MaxEnergyPoints)
                {
                    PlayerProfile.CurrentEnergyPoints = PlayerProfile.MaxEnergyPoints;
                    m_CurrentEnergyPoints.text = PlayerProfile.CurrentEnergyPoints.ToString();
                    m_Timer.text = "Full";
                    m_bNeedToUpdateEnergy = false;
                }
            }
            else
            {
                // Seconds are padded to two digits, e.g. 4:05.
                m_Timer.text = string.Format("{0}:{1:00}", _Remaining.Minutes, _Remaining.Seconds);
            }
        }
    }

    public void Refresh()
    {
        m_CurrentEnergyPoints.text = PlayerProfile.CurrentEnergyPoints.ToString();
        if (PlayerProfile.CurrentEnergyPoints < PlayerProfile.MaxEnergyPoints)
        {
            m_bNeedToUpdateEnergy = true;
        }
        else
        {
            m_bNeedToUpdateEnergy = false;
            m_Timer.text = "Full";
        }

    }
}

/*
 * Draws the energy bar from PlayerProfile. While energy is below max, Update grants points as
 * refill intervals pass and then redraws the bar. Refresh also runs on the EnergyRefilled message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnergyBarScript : MonoBehaviour
{
    public GameObject m_EnergyBarBG;
  
    public List< GameObject > m_EnergyPointsList;


    bool m_bNeedToUpdateEnergy;

    void Start()
    {
        Messenger.AddListener<string>( "EnergyRefilled", EnergyRefilled );
        Refresh();
    }

    void Update()
    {
        if ( m_bNeedToUpdateEnergy )
        {
            // Time left until the next point is due; it is negative once the refill time has
            // passed.
            TimeSpan timeDifference = PlayerProfile.LastEnergyRefillTime.AddMinutes( PlayerProfile.TimeToRefill ) - DateTime.Now;

            if ( timeDifference.TotalSeconds <= 0 )
            {
                // Example with TimeToRefill 10: a refill time 25 minutes ago gives -15 minutes
                // here. 15/10 truncates to 1, plus 1 gives 2 points, and the refill time moves 20
                // minutes forward, so 5 minutes of the next interval are kept.
                int energyStep = ( int ) Math.Abs( timeDifference.TotalMinutes / PlayerProfile.TimeToRefill ) + 1;
            
                PlayerProfile.CurrentEnergyPoints += energyStep;
                PlayerProfile.LastEnergyRefillTime = PlayerProfile.LastEnergyRefillTime.AddMinutes( ( energyStep * PlayerProfile.TimeToRefill ) );

                // Reaching max clamps the energy, restarts the clock from now and stops checking
                // until Refresh sees energy below max again.
                if ( PlayerProfile.CurrentEnergyPoints >= PlayerProfile.MaxEnergyPoints )
                {
                    PlayerProfile.LastEnergyRefillTime = DateTime.Now;
                    PlayerProfile.CurrentEnergyPoints = PlayerProfile.MaxEnergyPoints;
                    m_bNeedToUpdateEnergy = false;
                }

                Refresh();
            }
        }
    }

    public void Refresh()
    {
        if ( PlayerProfile.CurrentEnergyPoints < PlayerProfile.MaxEnergyPoints )
        {
            m_bNeedToUpdateEnergy = true;
        }
        else
        {
            m_bNeedToUpdateEnergy = false;
        }

        int currentEnergy   = PlayerProfile.CurrentEnergyPoints;
        int counter = 0;

        // Shows the first CurrentEnergyPoints images and hides the rest.
        foreach ( GameObject energyImage in m_EnergyPointsList )
        {
            if ( counter < currentEnergy )
            {
                energyImage.SetActive( true );
            }
            else
            {
                energyImage.SetActive( false );
            }

            counter++;
        }
    }

    void EnergyRefilled( string message )
    {
        Refresh();
    }

    /// <summary>
    /// Finds the last visible energy point, searching from the end, and starts its position and
    /// alpha tweens. Nothing happens when no point is visible.
    /// </summary>
    public void ShowEnergyDropAnimation()
    {
        GameObject lastEnergyBox = null;

        for ( int index = m_EnergyPointsList.Count -1; index >= 0; index-- )
        {
            GameObject energyBox = m_EnergyPointsList[ index ];

            if ( energyBox.activeInHierarchy )
            {
                lastEnergyBox = energyBox;
                break;
            }
        }

        if ( lastEnergyBox != null )
        {
            lastEnergyBox.GetComponent<TweenPosition>().enabled = true;
            lastEnergyBox.GetComponent<TweenAlpha>().enabled = true;
        }
    }
}

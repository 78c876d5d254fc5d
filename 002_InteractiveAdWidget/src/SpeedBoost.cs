/*
 * A trigger that calls ApplySpeedBoost on the PlayerController of any Player, Ghost or AIPlayer
 * that enters it. Other tags are ignored.
 */
using UnityEngine;

public class SpeedBoost : MonoBehaviour
{

	void Awake ()
    {
	
	}

	void Start () 
    {
	    
	}

    void OnTriggerEnter(Collider collision)
    {
        GameObject incomingPlayer = collision.gameObject;
        if (collision.tag == "Player" || collision.tag == "Ghost" || collision.tag == "AIPlayer")
        {
            incomingPlayer.GetComponent<PlayerController>().ApplySpeedBoost();
        }
    }

}

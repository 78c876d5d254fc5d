/*
 * Detects racers entering the finish line trigger and reports each one to the game controller,
 * which returns the place taken. A hit on a racer's child collider records the place and finish
 * flag on the parent's PlayerScript, plays a place sound and fireworks for the player, and then
 * disables that child so it cannot trigger again.
 */
using UnityEngine;

public class GameFinishLineScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.parent)
        {
            PlayerScript racer = other.transform.parent.gameObject.GetComponent<PlayerScript>();

            // This call has to come before PositionTaken is read below, because the increment is
            // what sets it.
            GameControllerScript.instance.IncrementPlayersAtFinish(other.transform.parent.tag);
            if (other.transform.parent.tag == "Player")
            {
                GameControllerScript.instance.PlayerPosition = GameControllerScript.instance.PositionTaken;
                if(GameControllerScript.instance.PlayerPosition == 1)
                    GameManager.Instance.PlaySoundEffectForFile("dragonvale_races_race_win");
                else if(GameControllerScript.instance.PlayerPosition == 2 || GameControllerScript.instance.PlayerPosition == 3)
                    GameManager.Instance.PlaySoundEffectForFile("dragonvale_races_race_place");
                else
                    GameManager.Instance.PlaySoundEffectForFile("dragonvale_races_race_lose");
            
                GameControllerScript.instance.ShowFinishLineFireWorks();
            }
            racer.PlayerPosition = GameControllerScript.instance.PositionTaken;
            racer.reachedFinishLine = true;
            // Disabling the child collider's object stops this racer from triggering the line
            // again.
            other.gameObject.SetActive(false);
        }
        else if (other.gameObject.GetComponent<PlayerScript>().PlayerPosition == 0)
        {
            // A racer hit without a parent is not disabled; the place it has taken keeps a
            // re-entry from counting it again.
            PlayerScript racer = other.gameObject.GetComponent<PlayerScript>();
            GameControllerScript.instance.IncrementPlayersAtFinish(other.tag);
            racer.PlayerPosition = GameControllerScript.instance.PositionTaken;
        }
    }
}

/*
 * Moves a bonus item down by m_speed each frame while time scale is 1. ReSpawn puts it back at its
 * start position and, through Invoke, resumes the fall after a random delay of 1.5 to 3.4 seconds.
 * The speed follows CHANGE_GAME_SPEED messages.
 */
using UnityEngine;

public class ExtrasItemsScript : MonoBehaviour {

  public ExtrasItemsScript()
  {}

  Vector3 startPosition;
  bool shouldMoveDown = true;
  public float m_speed = Constants.DEFAULT_GAME_SPEED;

	// Use this for initialization
	void Start () {
		Messenger.AddListener<float> ("CHANGE_GAME_SPEED", ChangeSpeed);
		m_speed = Constants.DEFAULT_GAME_SPEED;
    // This start point is saved in world space, while Update moves the local position.
    startPosition = this.transform.position;
	}
	
	// Update is called once per frame
	void Update () {

		if (shouldMoveDown && Time.timeScale == 1) {
			Vector3 pos = transform.localPosition;
			pos.y -= m_speed;
			transform.localPosition = pos;
		}
	}

  public void ReSpawn(){
        shouldMoveDown = false;
        this.transform.position = startPosition;
        this.Invoke("StartMovingDown", UnityEngine.Random.Range(1.5f,3.4f));
  }

  void StartMovingDown(){
        shouldMoveDown = true;
   }

	void ChangeSpeed(float newSpeed){
		m_speed = newSpeed;
	}
}

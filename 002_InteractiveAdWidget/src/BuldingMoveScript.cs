/*
 * Scrolls an object vertically each frame by m_Speed in the chosen direction (UP adds, DOWN
 * subtracts), then stops and deactivates it once its local y drops below -1280. ResetBuldingMove
 * puts it back at the local position captured in Start and resumes scrolling.
 */
using UnityEngine;

public class BuldingMoveScript : MonoBehaviour {

	public float m_Speed;
	public bool m_Scrolling = true;
	public Direction m_direction = Direction.DOWN;

	public enum Direction{
		UP = 1,
		DOWN = -1
	}

	Vector3 v3_OriginalPos = new Vector3 (1, 1, 1);

	// Use this for initialization
	void Start () {

		m_Speed = Constants.DEFAULT_GAME_SPEED;

		v3_OriginalPos = transform.localPosition;
	}

	// Update is called once per frame
	void Update () {

		if (m_Scrolling == true) {
			int directionSign = (int)m_direction;
			float step = m_Speed * directionSign;
			Vector3 pos = transform.localPosition;
			pos.y +=  step ;
			transform.localPosition = pos;

			if (transform.localPosition.y < -1280f){
				m_Scrolling = false;
				transform.gameObject.SetActive(false);
			}
		}
	}

	public void ResetBuldingMove(){
		m_Scrolling = true;
		transform.localPosition = v3_OriginalPos;
	}
}

/*
 * Moves an enemy down by m_speed each frame while time scale is 1 and destroys it below -1280.
 * Once per enemy, it spawns a star from StarPrefab near the bottom of its path. The star takes the
 * enemy's parent, position, speed, wall placeholders and side flag. The speed follows
 * CHANGE_GAME_SPEED messages.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour {

  public EnemyScript()
  {}

	// Use this for initialization
	void Start () {

		Messenger.AddListener<float> ("CHANGE_GAME_SPEED", ChangeSpeed);

		m_speed = Constants.DEFAULT_GAME_SPEED;
	}
	
	// Update is called once per frame
	void Update () {

		if (Time.timeScale == 1) {
			Vector3 pos = transform.localPosition;
			pos.y -= m_speed;
			transform.localPosition = pos;

			//destroy if enemy crosses the screen boundaries
			if (transform.localPosition.y < -1280f) {
				Destroy (transform.gameObject);
			}

			if (!isShowStar) {
				// The integer offset lies in -150..-26 and is rolled again each frame, so the star
				// appears when y falls somewhere between 26 and 150; for example, y = 100 with a
				// roll of -120 gives -20, which triggers it.
				if (transform.localPosition.y + UnityEngine.Random.Range (-150, -25) <= 0) {
					isShowStar = true;
					GameObject star = (GameObject)Instantiate (StarPrefab);
					star.transform.parent = transform.parent;
					star.name = "StarAnimation";
					star.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
					star.transform.localPosition = transform.localPosition;
					var starScript = star.GetComponent<StarScript> ();
					starScript.leftWallNinjaPlaceholder = NinjaLeftWallPlaceHolder;
					starScript.rightWallNinjaPlaceholder = NinjaRightWallPlaceHolder;
					starScript.m_speed = m_speed;
					starScript.movingRight = isStarMoveInRightSide;
				}
			}
		}


	}

	//Changes the speed whenever the event is raised
	void ChangeSpeed(float newSpeed){
		m_speed = newSpeed;
	}

	public EnemyType m_EnemyType = EnemyType.MOVING;

	public bool m_shouldRotate
	{
		get
		{
			return m_EnemyType == EnemyType.MOVING;
		}
	}


	public enum EnemyType{
		MOVING = 1,
		STATIC = 2
	}

	public float m_speed;
	public GameObject StarPrefab;
	private bool isShowStar = false;

	public bool isStarMoveInRightSide = false;
	public GameObject NinjaLeftWallPlaceHolder;
	public GameObject NinjaRightWallPlaceHolder;
}

using UnityEngine;

/// <summary>
/// One racing dragon. Once the race has started it runs along the track until it reaches the finish
/// line: an opponent at its own pace around m_Speed, the player slower unless boosted. The player's
/// touch starts the countdown and, during the race, boosts it for a moment.
/// </summary>
public class PlayerScript : MonoBehaviour
{
	const float PlayerPace = 0.75f;
	const float BoostPace = 1.5f;

	public bool isPlayer;
	public GameObject Booster;
	public int PlayerPosition;
	public bool reachedFinishLine;
	public float m_Speed = 300f;
	public float m_BoostTime = 0.5f;

	private float m_BoostLeft;

	void Start()
	{
		if (!isPlayer)
			m_Speed *= Random.Range(0.8f, 1.2f);
	}

	void Update()
	{
		GameControllerScript game = GameControllerScript.instance;
		if (isPlayer && game.isGameLoadingDone)
		{
			game.ShowTutorialText();
			if (Input.GetMouseButtonDown(0))
			{
				game.StartCountDown();
				if (game.hasRaceStarted && game.ShouldAllowBoost && !reachedFinishLine)
				{
					m_BoostLeft = m_BoostTime;
					GameManager.Instance.PlaySoundEffect(game.BoostEffectClip);
				}
			}
		}
		if (!game.hasRaceStarted || reachedFinishLine)
			return;
		float speed = m_Speed;
		if (isPlayer)
			speed *= m_BoostLeft > 0f ? BoostPace : PlayerPace;
		m_BoostLeft -= Time.deltaTime;
		transform.position += new Vector3(speed * Time.deltaTime, 0f, 0f);
	}
}

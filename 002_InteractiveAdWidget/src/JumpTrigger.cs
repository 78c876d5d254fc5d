/*
 * Broadcasts this trigger's force value as a jumper jump when a Player-tagged collider enters.
 */
using UnityEngine;

public class JumpTrigger : MonoBehaviour {
	public float m_fForceFeedBack;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider  collider) {
		if (collider.tag=="Player")
		{
		Messenger.Broadcast<float>("ApplyJumperJump",m_fForceFeedBack);
		}
	}
}

/*
 * Fires missiles on a repeating timer once a raycast along local right first hits the Player. Each
 * launch can chain to another object by sending it a Launch message.
 */
using UnityEngine;

public class MissileLauncher : MonoBehaviour {

	public GameObject m_Missile;
	public float m_FireInterval = 4f;
	public float m_fInitialDelay =2f;
	private Ray m_Ray;
	private RaycastHit m_HitInfo;
	private bool m_bSpawnDone;
	public bool m_bTriggeroneAfterOther;
	public GameObject m_NextTriggeringObjects;

	// Use this for initialization
	void Start () {
	
	}
	void OnDestroy()
	{
			CancelInvoke("Launch");
	}
	// Update is called once per frame
	void Update () 
	{
		m_Ray = new Ray (transform.position, transform.right);
		Physics.Raycast(m_Ray,out m_HitInfo);
		// The spawn flag stops InvokeRepeating from being started again each frame. Chained
		// launchers skip the raycast and depend on Launch calls from elsewhere.
		if (m_HitInfo.collider != null && m_HitInfo.collider.tag == "Player" && !m_bSpawnDone && !m_bTriggeroneAfterOther)
		{
		InvokeRepeating("Launch",m_fInitialDelay,m_FireInterval);
		m_bSpawnDone = true;
		}
	}
	public void Launch()
	{
	GameObject newMissile = Instantiate(m_Missile,transform.position,transform.rotation) as GameObject;
		if (m_NextTriggeringObjects != null)
		{
			m_NextTriggeringObjects.SendMessage("Launch");
}
	}
}

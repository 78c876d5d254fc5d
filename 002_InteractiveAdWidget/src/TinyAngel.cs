/*
 * Moves along world x or y at m_fSpeed units per second and destroys itself after 3 seconds.
 */
using UnityEngine;

public class TinyAngel : MonoBehaviour 
{
	public float m_fSpeed;
	public bool m_Horizontal;
	public float m_fMaxDistance;	
	public float m_fRepeatTime;
	Vector3 m_vInitialPosition;
	
	// Use this for initialization
	void Start () 
	{
		Destroy(gameObject,3);
		m_vInitialPosition = transform.position;
	}

	void OnDestroy()
	{
		// Broadcasts PlayerIsDead on every destruction, whether from the 3-second timer or
		// anything else.
		Messenger.Broadcast<GameObject>("PlayerIsDead",gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_Horizontal)
		{
			transform.Translate(new Vector3(Time.deltaTime*m_fSpeed,0,0),Space.World);
		}
		else
		{
			transform.Translate(new Vector3(0,Time.deltaTime*m_fSpeed,0),Space.World);
		}
	}
	
	void SpawnWindMesh()
	{
		if(transform.parent!=null)
		{
			transform.position = transform.parent.position;
		}
	}
}

/*
 * A jumper pad that launches any Player, Ghost or AIPlayer collider entering its trigger with
 * force m_fShootForce along +x, or −x when reversed. Unless m_bSkipThisDecision is set, Start
 * registers a decision point m_fDecisionMakingDistance left of the pad with AIManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootUp : MonoBehaviour 
{
    public float m_fShootForce;
    public bool m_bDirectionReversed;
	public bool m_bSkipThisDecision;
	float m_PreviousSpeed;
	public Transform m_Player;
	public float m_fThreshold;
	public bool m_Once = false;
	public tk2dSpriteAnimator m_AnimatedSprite;    
	public AudioClip m_JumperAudio;
	
	public  List<Transform> m_ListOfOtherPlayers = new List<Transform>();
	
	bool m_PlayerSpawend = false;
	Vector3 m_vDecisionPoint;
	public float m_fDecisionMakingDistance;
	public float m_fSpeedAssignedAfterShoot = 200;

    void Awake()
	{
		Messenger.AddListener<GameObject>("ManagerInitiated",ManagerInitiated);
	}
	
	void Start()
	{
		m_AnimatedSprite = GetComponent<tk2dSpriteAnimator>();
		m_vDecisionPoint = transform.position + Vector3.left*m_fDecisionMakingDistance;
		if(!m_bSkipThisDecision)
		{
			AIManager.instance.m_ListofDecisionMakingPoints.Add(new DecisionMakingPoint(m_vDecisionPoint,transform,ObjectType.Jumper));	
		}
	}
	
	void OnTriggerEnter(Collider incoming)
	{
		if(incoming.tag == "Player" ||incoming.tag == "Ghost" || incoming.tag == "AIPlayer")
		{		
			Shoot(incoming);
		}
	}
	
	void Shoot(Collider incoming)
	{
		if (GameManager.Instance.m_bSoundFXOn)
		{
			GetComponent<AudioSource>().PlayOneShot(m_JumperAudio);
		}
		if(m_bDirectionReversed)
		{
			// The collider needs a PlayerController; otherwise GetComponent returns null and the
			// call throws.
			incoming.GetComponent<PlayerController>().ApplyJumperJump(m_fShootForce,new Vector3(-1,0,0));
		}
		else
		{			
			incoming.GetComponent<PlayerController>().ApplyJumperJump(m_fShootForce,new Vector3(1,0,0));
		}
		PlayAnimation();
	}
	
	void ResetTrigger()
	{
		m_Once = false;
	}
	
	void PlayAnimation()
	{
		// Skipped when Start found no tk2dSpriteAnimator.
		if(m_AnimatedSprite!=null)
		{
			m_AnimatedSprite.Play();
		}
	}
	
	/// <summary>
	/// The new force applies from the next trigger entry.
	/// </summary>
	public void ChangeForce(float shootForce)
	{
		m_fShootForce = shootForce;
	}
	
	void ManagerInitiated(GameObject player)
	{

	}
}

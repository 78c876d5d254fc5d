/*
 * Registers a jump decision point with the AI manager, placed to the left of this object.
 */
using UnityEngine;

public class JumpDecisionPoint : MonoBehaviour {

	private Vector3 m_vDecisionPoint;
	public float m_fDecisionMakingDistance;

	void Awake () {
		Messenger.AddListener<GameObject>("ManagerInitiated", ManagerInitialized);	
		// Example: position (5,0,0) and distance 2 give (3,0,0), fixed once in Awake.
		m_vDecisionPoint = transform.position + Vector3.left * m_fDecisionMakingDistance;
	}

	void Start () {
		AIManager.instance.m_ListofDecisionMakingPoints.Add (new DecisionMakingPoint(m_vDecisionPoint, this.transform, ObjectType.JumpPoint));
	}

	void ManagerInitialized(GameObject arg1)
	{
		
	}
	
}

using UnityEngine;

/// <summary>
/// A place in the level where an AI racer decides what to do about the object ahead.
/// </summary>
public class DecisionMakingPoint
{
	public Vector3 m_vPosition;
	public Transform m_Object;
	public ObjectType m_ObjectType;

	public DecisionMakingPoint(Vector3 position, Transform objectTransform, ObjectType objectType)
	{
		m_vPosition = position;
		m_Object = objectTransform;
		m_ObjectType = objectType;
	}
}

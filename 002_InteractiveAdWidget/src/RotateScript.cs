using UnityEngine;

public class RotateScript : MonoBehaviour
{

    public float m_fMoveSpeed;

    public float angle;
	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Scaled by the frame time, so the speed per second holds at any frame rate.
        transform.RotateAroundLocal(Vector3.forward, m_fMoveSpeed * Time.deltaTime);
	}
}

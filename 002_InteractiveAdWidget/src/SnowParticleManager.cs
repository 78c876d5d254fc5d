/*
 * A MonoBehaviour with an empty Start, so it adds no behaviour.
 */
using UnityEngine;

public class SnowParticleManager : MonoBehaviour
{
	void Start () 
    {
	    
	}
	
}

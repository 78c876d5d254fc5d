/*
 * Moves the sky upward in world space at m_SkyMoveSpeed units per second. PlayerSpawnComplete,
 * when invoked, caches the player, its controller and that controller's current speed.
 */
using UnityEngine;

public class Sky : MonoBehaviour
{ 
    public float m_SkyMoveSpeed;
    private GameObject m_Player;
    private PlatformControllerBase m_PlayerController;
    public float m_fCachedGameSpeed;
	
	void Start () 
    {
        
	}
	
	void Update () 
    {
        transform.Translate(Vector3.up * m_SkyMoveSpeed * Time.deltaTime, Space.World);
	}

    void PlayerSpawnComplete(GameObject go)
    {
        m_Player = go;
        m_PlayerController = go.GetComponent<PlatformControllerBase>();
        m_fCachedGameSpeed = m_PlayerController.GetSpeed();
    }
}

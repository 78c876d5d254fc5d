/*
 * Controls a ship sprite at a level's end. In landing mode it plays a hover animation and descends
 * at 150 units per second until its trigger meets the Ground layer, at which point it disables its
 * collider and leaves landing mode. When a Player enters, the ship closes its hood, destroys the
 * player and rises at 300 units per second for m_TakeOffTime seconds. It then broadcasts
 * LevelComplete once. The m_TakeoffAtBegining path rises in the same way but never broadcasts.
 */
using UnityEngine;

public class SpaceShip : MonoBehaviour
{
    tk2dSpriteAnimator m_SpaceShipSprite;
    public bool m_bLandingMode;
    private RaycastHit m_HitInfo;
    private Ray m_Ray;

    [SerializeField]
    private Transform m_SpawnPoint;
    public bool m_bTakeOffMode;
    private bool m_TakeoffAtBegining;
    public float m_TakeOffTime;
    public float m_fSavedTime;
	// Use this for initialization
	void Start () 
    {
        m_SpaceShipSprite = GetComponent<tk2dSpriteAnimator>();
        
        if (m_bLandingMode == true)
            m_SpaceShipSprite.Play("SpaceShipHover");
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Transform.Translate defaults to local space, so the ship descends along its own down
        // axis.
        if (m_bLandingMode == true)
            transform.Translate(Vector3.down * 150f * Time.deltaTime);
        if (m_bTakeOffMode)
        {

               
                // Rises 300 units per second for m_TakeOffTime seconds after m_fSavedTime, then
                // leaves take-off mode and broadcasts once.
                if (Time.time - m_fSavedTime < m_TakeOffTime)
                    transform.Translate(Vector3.up * 300f * Time.deltaTime);
                else
                {
                    m_bTakeOffMode = false;
                    // Leaving take-off mode first means the broadcast is sent once, not every
                    // frame after the timer runs out.
                    Messenger.Broadcast("LevelComplete", this.gameObject);
                }
            
        }
        if (m_TakeoffAtBegining == true)
        {
            if (Time.time - m_fSavedTime < m_TakeOffTime)
                transform.Translate(Vector3.up * 300f * Time.deltaTime);
        }
	}

    void TakeOffFromPlanet()
    {
        m_SpaceShipSprite.Play("SpaceShipHoodClose");
    }

    void TakeOffFromPlanetAtBegining()
    {

        m_SpaceShipSprite.Play("SpaceShipHoodClose");
    }
    void SpaceShipHover()
    {
        
    }

    void LandingOnPlanet()
    {
        
    }

    void OpenHood()
    {
        m_SpaceShipSprite.Play("SpaceShipHoodOpen");
    }

    void CloseHood()
    {
        m_SpaceShipSprite.Play("SpaceShipHoodClose");
    }

    void OnTriggerEnter(Collider incoming)
    {
        if(incoming.tag == "Player")
        {
            // Starts the take-off timer that Update compares against m_TakeOffTime.
            m_fSavedTime = Time.time;
            m_bTakeOffMode = true;
            TakeOffFromPlanet();
            Destroy(incoming.gameObject);
            
        }

        // Layers are matched by name, so a "Ground" layer must exist in the project. Disabling the
        // collider stops any further trigger calls on it.
        if (incoming.gameObject.layer == LayerMask.NameToLayer("Ground") && m_bLandingMode == true)
        {
            this.collider.enabled = false;
            this.m_bLandingMode = false;
            LandingOnPlanet();
        }
    }
}

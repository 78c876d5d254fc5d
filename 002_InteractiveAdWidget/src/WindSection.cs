using UnityEngine;

public class WindSection : MonoBehaviour
{
    public GameObject m_WindsetionPrefab;
    public bool m_Done;

	// Use this for initialization
	void Start () 
    {
        // Calls SpawnWindMesh immediately and every 2 seconds; the method has an empty body.
        InvokeRepeating("SpawnWindMesh", 0f, 2f);
                
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    void SpawnWindMesh()
    {
    }
}

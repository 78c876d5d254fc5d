/*
 * Makes sure each shared manager object exists. A prefab is instantiated only when it is set and
 * no object with its name or tag is found. The network manager is created only in multiplayer
 * mode, and the AI manager only during gameplay, both read from GameManager.Instance, so the game
 * manager block runs before them. It finally keeps one MessengerHelper and destroys the rest.
 */
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
	[SerializeField]
	private GameObject                  m_GameManager;
	[SerializeField]
	private GameObject                  m_ObjectPool;
	[SerializeField]
	private GameObject                  m_FlurrySessionManager;
	[SerializeField]
	private GameObject                  m_RateMeEventListenerPrefab;
	public	GameObject					m_GhostInterfacePrefab;
	[SerializeField]
	private GameObject                  m_AiManagerPrefab;
	[SerializeField]
	private GameObject                  m_NetManager;
	[SerializeField]
	private GameObject                  m_TrinityPlatformBootStrap;
	
	/// <summary>
	/// standard Awake for initializing game
	/// </summary>
	private void Awake()
	{
		if(GameObject.FindGameObjectWithTag("RateMeListener") == null &&
                m_RateMeEventListenerPrefab != null)
		{
			GameObject rateMeListenerGO = (GameObject)Instantiate(m_RateMeEventListenerPrefab, Vector3.zero, Quaternion.identity);
			rateMeListenerGO.name = "RateMeListener";
		}
		
		if (GameObject.Find("GhostInterface") == null && m_GhostInterfacePrefab != null)
		{
            // Objects looked up by name are renamed after creation, since Instantiate adds
            // "(Clone)" and a later Find by name would miss them.
            GameObject ghostInterfaceGO = (GameObject)Instantiate(m_GhostInterfacePrefab, Vector3.zero, Quaternion.identity);
			ghostInterfaceGO.name = "GhostInterface";
		}

		if (GameObject.FindGameObjectWithTag("FlurrySessionManager") == null && m_FlurrySessionManager != null)
		{
			Instantiate(m_FlurrySessionManager, Vector3.zero, Quaternion.identity);
		}
		
		if(GameObject.Find("GameManager") == null && m_GameManager != null)
		{
			GameObject gameManagerGO = (GameObject)Instantiate(m_GameManager, Vector3.zero, Quaternion.identity);
			gameManagerGO.name = "GameManager";
		}		

		// GameManager.Instance is read here, so this check has to stay after the GameManager block
		// above.
		if(GameObject.Find("NetManager") == null && m_NetManager != null && GameManager.Instance.m_GameMode == GameMode.Multiplayer)
		{
			GameObject netManagerGO = (GameObject)Instantiate(m_NetManager, Vector3.zero, Quaternion.identity);
			netManagerGO.name = "NetManager";
		}
		
		if (GameObject.Find("AIManager") == null && m_AiManagerPrefab != null && GameManager.Instance.m_GameState == GameState.GamePlay)
		{
			GameObject aiManagerGO = (GameObject)Instantiate(m_AiManagerPrefab, Vector3.zero, Quaternion.identity);
			aiManagerGO.name = "AIManager";
		}

		if (GameObject.Find("TrinityPlatformBootStrap") == null && m_TrinityPlatformBootStrap != null)
		{
			GameObject trinityBootStrap = (GameObject)Instantiate(m_TrinityPlatformBootStrap, Vector3.zero, Quaternion.identity);
			trinityBootStrap.name = "TrinityPlatformBootStrap";		
		}

		// Every MessengerHelper except the last one in the returned array is destroyed. Destroy on
		// a component removes only that component, not its GameObject.
		Object[] messengers = FindObjectsOfType(typeof(MessengerHelper));
		
		for (int i = 0; i < messengers.Length; i++)
		{
			if(i == (messengers.Length - 1))
			{	
                break;	
			}
			Destroy(messengers[i]);
			
		}
	}

	/// <summary>
	/// Runs Awake a second time; the find checks then skip objects that already exist, and the
	/// MessengerHelper cleanup repeats.
	/// </summary>
	void Start()
	{
		Awake();
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's pool of level sections: at start it makes m_iBufferAmount inactive copies of each
/// prefab, named as the prefab, and hands them out by name or at random.
/// </summary>
public class ObjectPoolExtended : MonoBehaviour
{
	public static ObjectPoolExtended Instance;

	public GameObject[] m_ObjectPrefabs = new GameObject[0];
	public int m_iBufferAmount = 2;

	private List<GameObject> m_PooledObjects = new List<GameObject>();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		foreach (GameObject prefab in m_ObjectPrefabs)
		{
			for (int i = 0; i < m_iBufferAmount; i++)
			{
				m_PooledObjects.Add(NewObject(prefab));
			}
		}
	}

	/// <summary>
	/// A pooled copy of the prefab of that name, switched on; with none left, a new copy, or null
	/// when only pooled objects are wanted.
	/// </summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled)
	{
		foreach (GameObject pooled in m_PooledObjects)
		{
			if (pooled.name == objectType)
			{
				m_PooledObjects.Remove(pooled);
				pooled.SetActive(true);
				return pooled;
			}
		}

		if (onlyPooled)
			return null;

		foreach (GameObject prefab in m_ObjectPrefabs)
		{
			if (prefab.name == objectType)
			{
				GameObject go = NewObject(prefab);
				go.SetActive(true);
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// A section of any of the pool's types, picked at random. The only caller passes 0, and the
	/// value does not change the pick.
	/// </summary>
	public GameObject GetRandomLevelSection(float fOffset)
	{
		if (m_ObjectPrefabs.Length == 0)
			return null;
		return GetObjectForType(m_ObjectPrefabs[Random.Range(0, m_ObjectPrefabs.Length)].name, false);
	}

	private GameObject NewObject(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.name = prefab.name;
		go.SetActive(false);
		return go;
	}
}

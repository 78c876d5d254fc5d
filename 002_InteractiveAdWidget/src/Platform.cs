using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A platform of a race level; GameManager lists them when a level loads. Its blocks are the tiles
/// under it; in the editor LevelSectionEdit asks it to gather them again and to place its
/// out-of-screen point, and it does so on its next update.
/// </summary>
[ExecuteInEditMode]
public class Platform : MonoBehaviour
{
	public bool m_bPopulateChildMeshes;
	public bool m_bCalculateOutOfScreenPoint;
	public List<GameObject> m_BlockList = new List<GameObject>();
	public GameObject m_OutOfScreenCheckObject;

	void Update()
	{
		if (m_bPopulateChildMeshes)
		{
			m_BlockList.Clear();
			foreach (MeshRenderer mesh in GetComponentsInChildren<MeshRenderer>(true))
			{
				m_BlockList.Add(mesh.gameObject);
			}
			m_bPopulateChildMeshes = false;
		}

		if (m_bCalculateOutOfScreenPoint)
		{
			// The right edge of the rightmost block, at the platform's height: once it leaves the
			// screen the whole platform has.
			float fRight = transform.position.x;
			foreach (GameObject block in m_BlockList)
			{
				if (block != null && block.renderer != null)
				{
					fRight = Mathf.Max(fRight, block.renderer.bounds.max.x);
				}
			}
			m_OutOfScreenCheckObject.transform.position = new Vector3(fRight, transform.position.y, transform.position.z);
			m_bCalculateOutOfScreenPoint = false;
		}
	}
}

using UnityEngine;

/// <summary>
/// Scrolls the draggable panel it is given so that this object stands at the panel's centre.
/// </summary>
public class CenterOnObject : MonoBehaviour
{
	public UIScrollView dragPanel;

	public void CenterOnThis()
	{
		Transform view = dragPanel.transform;
		Vector3 offset = view.InverseTransformPoint(transform.position);
		view.localPosition = new Vector3(-offset.x, -offset.y, view.localPosition.z);
	}
}

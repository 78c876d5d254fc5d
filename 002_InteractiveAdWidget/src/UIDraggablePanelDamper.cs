/*
 * Softens a scroll view's fling once its content has been dragged past the panel's clip edges, by
 * scaling the momentum down a single time per fling.
 */
using UnityEngine;

public class UIDraggablePanelDamper : MonoBehaviour {
	public float scrollDampeningFactor = .5f;
	public float momentumDampingFactor = .5f;
	private UIPanel mPanel;
	UIScrollView draggablePanel;
	Vector3 originalScale;
	bool momentumSet;
	
	void Start(){
		this.draggablePanel = GetComponent<UIScrollView>();
		this.mPanel = GetComponent<UIPanel>();
	}
	
	// Update is called once per frame
	void Update () {
		// A constrain offset longer than 0.001 means the content lies outside the clip area.
		Vector3 contrainedValue = mPanel.CalculateConstrainOffset(draggablePanel.bounds.min, draggablePanel.bounds.max);
		bool bounded = contrainedValue.magnitude > 0.001f;
		
		// The flag resets only when momentum is exactly zero, so each fling is damped at most
		// once; with factor 0.5, momentum (0,40,0) becomes (0,20,0).
		if (draggablePanel.currentMomentum == Vector3.zero) {
			this.momentumSet = false;
		} else if (bounded && !this.momentumSet) {
			draggablePanel.currentMomentum = draggablePanel.currentMomentum * this.momentumDampingFactor;
			this.momentumSet = true;
		}
	}
}

/*
 * Runs the next/skip button on a win or lose movie clip. A release that hits this object's
 * collider broadcasts QUARONEX_NEXT_BUTTON_TAPPED, and the controller shows the install clip.
 */
using UnityEngine;

public class NextButtonScript : MonoBehaviour {
	public Camera 				m_Camera;
    private GameObject          m_QuaronexMovieClip;
    
    // Use this for initialization
	void Start () {
        m_QuaronexMovieClip = transform.parent.gameObject;
    }
    
    // Update is called once per frame
    void Update () {
        // There is no one-shot flag. Deactivating the parent clip below stops further taps.
        if (Input.GetMouseButtonUp (0)) {
            m_QuaronexMovieClip = transform.parent.gameObject;
            Ray ray = m_Camera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit = new RaycastHit();
            
            if (collider.Raycast(ray,out hit, 1000)) {
                Util.Log ("Collider Hit : " + gameObject.name);
                
                Messenger.Broadcast("QUARONEX_NEXT_BUTTON_TAPPED");
                m_QuaronexMovieClip.GetComponent<QUARONEXMovieClip>().gotoAndPlay(1);
                // Rewinds the clip before hiding it, so it starts at frame 1 if shown again.
                m_QuaronexMovieClip.SetActive(false);
            }
        }
    }
    
    
}

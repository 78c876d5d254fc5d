/*
 * Runs the retry button on the lose movie clip. A release that hits this object's collider
 * broadcasts QUARONEX_RETRY_BUTTON_TAPPED, which restarts the run, then rewinds and hides the
 * clip.
 */
using UnityEngine;

public class RetryButtonScript : MonoBehaviour {
	public Camera 				m_Camera;
    private GameObject          m_QuaronexMovieClip;

    // Use this for initialization
	void Start () {
        m_QuaronexMovieClip = transform.parent.gameObject;
    }
    
    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButtonUp (0)) {
            m_QuaronexMovieClip = transform.parent.gameObject;
            Ray ray = m_Camera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit = new RaycastHit();
            
            // Tests only this object's collider, out to 1000 units.
            if (collider.Raycast(ray,out hit, 1000)) {
                Util.Log ("Collider Hit : " + gameObject.name);
                
                Messenger.Broadcast("QUARONEX_RETRY_BUTTON_TAPPED");
                m_QuaronexMovieClip.GetComponent<QUARONEXMovieClip>().gotoAndPlay(1);
                // Hiding the parent clip ends this script's Update, so no second broadcast
                // follows.
                m_QuaronexMovieClip.SetActive(false);
            }
        }
    }
    
}

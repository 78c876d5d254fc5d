using UnityEngine;

/// <summary>
/// Sits under a QUARONEX movie clip; a tap on its own collider broadcasts the close message and replays
/// the parent clip.
/// </summary>
public class ClosedButtonScript : MonoBehaviour {
	public Camera 				m_Camera;
    private GameObject          m_QuaronexMovieClip;

    private bool isTouchActive = true;

    // Use this for initialization
    void Start () {
        m_QuaronexMovieClip = transform.parent.gameObject;
    }
    
    // Update is called once per frame
    void Update () {
        // Only a release on this object's collider counts, so a tap elsewhere on screen does
        // nothing.
        if (Input.GetMouseButtonUp (0) && isTouchActive) {
            m_QuaronexMovieClip = transform.parent.gameObject;
            Ray ray = m_Camera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit = new RaycastHit();
            
            if (collider.Raycast(ray,out hit, 1000)) {
                Util.Log ("Collider Hit : " + gameObject.name);
                
                Messenger.Broadcast("QUARONEX_CLOSE_BUTTON_TAPPED");
                // Cleared so that later taps cannot broadcast the close message again.
                isTouchActive = false;
                m_QuaronexMovieClip.GetComponent<QUARONEXMovieClip>().gotoAndPlay(1);
            }
        }
    }

}

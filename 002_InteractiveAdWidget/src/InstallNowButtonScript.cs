/*
 * Plays a one-shot "install now" button inside a movie clip: a mouse or touch release that hits
 * this object's own collider logs the tap and opens the store page. It also broadcasts
 * QUARONEX_INSTALL_BUTTON_TAPPED, which the ad controller answers by closing the ad.
 */
using UnityEngine;

public class InstallNowButtonScript : MonoBehaviour {
	public Camera 				m_Camera;
    private GameObject          m_QuaronexMovieClip;

    /// <summary>
    /// Cleared on the first hit, so later taps do nothing while this instance lives.
    /// </summary>
    private bool isTouchActive = true;

    // Use this for initialization
    void Start () {
        m_QuaronexMovieClip = transform.parent.gameObject;

        // Logged once, when the button first becomes active.
        GameEvents.LogEvent("InteractiveAd_InstallPop_Shown");
    }
    
    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButtonUp (0) && isTouchActive) {
            m_QuaronexMovieClip = transform.parent.gameObject;
            Ray ray = m_Camera.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit = new RaycastHit();
            
            // collider.Raycast tests only this object's collider, out to 1000 units, so taps
            // elsewhere are ignored.
            if (collider.Raycast(ray,out hit, 1000)) {
                Util.Log ("Collider Hit : " + gameObject.name);

                Messenger.Broadcast("QUARONEX_INSTALL_BUTTON_TAPPED");
                isTouchActive = false;
                InstallNowButtonTapped();
            }
        }
    }
    
    void InstallNowButtonTapped()
    {
        GameEvents.LogEvent("InteractiveAd_InstallTapped");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.minigame&referrer=utm_source%3Djune%26utm_medium%3Dadnet%26utm_content%3DnativeAd");
        // Rewinds the parent clip to frame 1.
        m_QuaronexMovieClip.GetComponent<QUARONEXMovieClip>().gotoAndPlay(1);
    }
    
}

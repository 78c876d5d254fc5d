using UnityEngine;

/// <summary>
/// Keeps the rank label on the install animation showing a fixed value.
/// </summary>
public class InstallQuaronexAnimationScript : MonoBehaviour {

    public UILabel m_lbl_TotalRank;

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
        // Written every frame, so anything else that sets this label is overwritten on the next
        // frame.
        m_lbl_TotalRank.text = "255,370";
    }

}

/*
 * A star pickup. When a Player-tagged object enters, it plays the clip through CameraControl and
 * starts the StarAnimation fly-off, which later destroys the star.
 */
using UnityEngine;

public class Stars : PickUp
{
    public AudioClip clip;
	
    void OnTriggerEnter(Collider collision)
    {
        GameObject incomingPlayer = collision.gameObject;
        if (incomingPlayer.tag == "Player")
        {
            UpdateStat();
            PickupAnimation();
        }
    }

    protected override void UpdateStat()
    {

    }

    protected override void PickupAnimation()
    {
        CameraControl.instance.PlaySoundEffect(clip);
        GetComponent<StarAnimation>().m_bTriggerAnimation = true;
    }
}

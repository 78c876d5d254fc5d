/*
 * Shows a zone's unlock coin award. On tap it plays a reward effect for 1.5 s, then tells m_Target
 * to confirm collection and hides itself.
 */
using UnityEngine;

public class CoinsAwardPopup : MonoBehaviour
{
    public GameObject m_Target;
    public GameObject m_AwardButton;
    public UILabel m_AwardCount;
    public ParticleSystem m_RewardParticle;
    public AudioSource m_PareticleAudio;

    void Start()
    {
        UIEventListener.Get( m_AwardButton ).onClick += AwardButtonOnTap;
    }

    public void ShowAwardForZone( ZoneInfo zone )
    {
        m_AwardCount.text = zone.UnlockAward.ToString();
    }

    void AwardButtonOnTap( GameObject go )
    {
        // Disabling the collider blocks further taps while the effect plays.
        m_AwardButton.GetComponent<BoxCollider>().enabled = false;

        m_RewardParticle.gameObject.SetActive( true );
        m_RewardParticle.Play();

        if ( GameManager.Instance.m_bSoundFXOn )
        {
            m_PareticleAudio.Play();
        }

        Invoke( "Close", 1.5f );
    }

    private void Close()
    {
        CancelInvoke( "Close" );
        m_Target.SendMessage( "OnAwardCollectConfirmation" );
        gameObject.SetActive( false );
    }
}

/*
 * Shows the daily reward. One slot is enabled by streak length, and from a streak of 5 a mystery
 * box is also offered. Either the slot tap or the mystery box redeems the reward and plays the
 * particle effect. The popup then closes after a delay and notifies m_Target by message.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyRewardsPopupScript : MonoBehaviour
{
    public GameObject               m_Target;
    public List<DailyRewardItem>    m_RewardsList;
    public GameObject               m_MysteryBox;

    /// <summary>
    /// Reward set by ShowReward; it is cleared when the popup closes.
    /// </summary>
    private DailyReward m_Reward;

    public GameObject   m_MysteryRewardSection;
    public UILabel      m_MysteryRewardCount;
    public UISprite     m_MysteryRewardSprite;

    public ParticleSystem m_RewardParticle;
    public Material m_GemsMaterial;

    public AudioSource m_PareticleAudio;
    public AudioClip m_GemsFx;

    void Start()
    {
        UIEventListener.Get( m_MysteryBox ).onClick += MysteryBoxOnTap;
    }

    public void ShowReward( DailyReward reward )
    {
        m_Reward = reward;

        // A null reward closes the popup at once.
        if ( m_Reward == null )
        {
            CloseRewardsPopup();
            return;
        }

        // Slots before the match are disabled, the match is enabled and the loop stops, so slots
        // after it are not touched. With streak 3 and ids 1 to 7 in order, slots 1 and 2 are
        // dimmed and slot 3 becomes active.
        for ( int i = 0; i < m_RewardsList.Count; i++ )
        {
            DailyRewardItem item = m_RewardsList[ i ];
            item.m_Target = this;

            if ( m_Reward.StreakLength == item.m_RewardId )
            {
                item.EnableReward();
                break;
            }
            else
            {
                item.DisableReward();
            }
        }

        // Streaks of 5 or more make the mystery box pulse; shorter streaks leave it untappable.
        if ( m_Reward.StreakLength > 4 )
        {
            m_MysteryBox.GetComponent<TweenScale>().Play( true );
        }
        else
        {
            m_MysteryBox.GetComponent<BoxCollider>().enabled = false;
        }

        // For gem rewards the particle effect and sound are swapped before any tap.
        if ( m_Reward.AwardType == "Gems" )
        {
            m_RewardParticle.renderer.material = m_GemsMaterial;
            m_PareticleAudio.clip = m_GemsFx;
        }

        GameEvents.LogEvent( "Daily-Reward-Tapped", new Dictionary<string, string>() { {"EN", m_Reward.AwardValue.ToString()}, {"ET", m_Reward.AwardType}, {"DY", m_Reward.StreakLength.ToString()} } );
    }

    private void CloseRewardsPopup()
    {
        m_Reward = null;
        gameObject.SetActive( false );
        m_Target.SendMessage( "OnDailyRewardPopupClose" );
    }

    /// <summary>
    /// Redeems the reward and closes 1.5 s later; the tapped slot has already disabled itself.
    /// </summary>
    public void DailyRewardOnTap( int rewardIndex )
    {
        m_Reward.Redeem();

        m_RewardParticle.gameObject.SetActive( true );
        m_RewardParticle.Play();

        if ( GameManager.Instance.m_bSoundFXOn )
        {
            m_PareticleAudio.Play();
        }

        Invoke( "CloseRewardsPopup", 1.5f );
    }

    private void MysteryBoxOnTap( GameObject go )
    {
        m_MysteryBox.GetComponent<BoxCollider>().enabled = false;

        // The box's pulse is played in reverse. The same tween is then reused as a one-off 0.3 s
        // grow to scale 2 that calls ShowMysteryReward when done, while the alpha tween fades the
        // box.
        TweenScale scale = m_MysteryBox.GetComponent<TweenScale>();
        scale.Play( false );

        Vector3 endValue = scale.to;
        endValue.x = 2;
        endValue.y = 2;

        scale.to = endValue;
        scale.duration = 0.3f;
        scale.style = UITweener.Style.Once;

        scale.eventReceiver = gameObject;
        scale.callWhenFinished = "ShowMysteryReward";
        scale.Play( true );

        m_MysteryBox.GetComponent<TweenAlpha>().Play( true );

        m_RewardParticle.gameObject.SetActive( true );
        m_RewardParticle.Play();

        if ( GameManager.Instance.m_bSoundFXOn )
        {
            m_PareticleAudio.Play();
        }
    }

    private void ShowMysteryReward()
    {
        // Redeem returns the reward type and amount. A Coin key shows the coin sprite and any
        // other key the gem sprite, which is shrunk to 40% only for Gems.
        KeyValuePair<string, int> reward = m_Reward.Redeem();
        m_MysteryBox.SetActive( false );

        m_MysteryRewardSection.SetActive( true );
        m_MysteryRewardCount.text = reward.Value.ToString();

        m_MysteryRewardSprite.spriteName = reward.Key == "Coin" ? "coin" : "01_hanful_of_gems" ;

        if ( reward.Key == "Gems" )
        {
            m_MysteryRewardSprite.MakePixelPerfect();
            Vector3 scale = m_MysteryRewardSprite.gameObject.transform.localScale;
            scale.x *= 0.4f;
            scale.y *= 0.4f;
            m_MysteryRewardSprite.gameObject.transform.localScale = scale;

            m_RewardParticle.renderer.material = m_GemsMaterial;
        }

        Invoke( "CloseRewardsPopup", 2f );
    }

}

/*
 * One day's slot in the daily reward popup. EnableReward makes it the green, pulsing, tappable
 * slot, and DisableReward dims it and blocks taps. A tap disables the slot before reporting
 * m_RewardId to m_Target.
 */
using UnityEngine;

public class DailyRewardItem : MonoBehaviour
{
    /// <summary>
    /// DailyRewardsPopupScript matches this against the reward's streak length to choose which slot
    /// to enable.
    /// </summary>
    public int              m_RewardId;
    public UISprite         m_RewardBG;
    public UILabel          m_Day;
    public UILabel          m_Collect;
    public UILabel          m_RewardAmount;
    public GameObject       m_RewardButton;

    public DailyRewardsPopupScript m_Target;


    void Start()
    {
        UIEventListener.Get( m_RewardButton ).onClick += RewardOnTap;
    }

    public void EnableReward()
    {
        m_Collect.gameObject.SetActive( true );

        UIImageButton imageButton = m_RewardButton.GetComponent<UIImageButton>();
        imageButton.hoverSprite = "Button_Green";
        imageButton.normalSprite = "Button_Green";
        imageButton.pressedSprite = "Button_Green";
        imageButton.disabledSprite = "Button_Green";

        m_RewardBG.spriteName = "Button_Green";

        m_Collect.gameObject.SetActive( true );

        m_RewardButton.GetComponent<BoxCollider>().enabled = true;
        m_RewardButton.GetComponent<TweenScale>().Play( true );
    }

    public void DisableReward()
    {
        m_RewardButton.GetComponent<BoxCollider>().enabled = false;
        m_RewardButton.GetComponent<TweenScale>().enabled = false;

        m_Collect.gameObject.SetActive( false );

        m_RewardAmount.effectStyle = UILabel.Effect.None;
        // Half alpha on the panel marks the slot as not available for collection.
        GetComponent<UIPanel>().alpha = 0.5f;
    }

    private void RewardOnTap( GameObject go )
    {
        // The slot is disabled before notifying the popup, so a second tap cannot redeem again.
        DisableReward();
        m_Target.DailyRewardOnTap( m_RewardId );
    }
}

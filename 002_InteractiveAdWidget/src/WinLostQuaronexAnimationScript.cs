/*
 * Fills the win/lose clip's result panel from Settings on every frame. It shows the run's distance
 * and bonus count, a tick or cross per challenge, and the reward values. It hides the skip and
 * retry buttons once a retry has set isHideSkipButtonOnLostAni.
 */
using UnityEngine;

public class WinLostQuaronexAnimationScript : MonoBehaviour {
        
    public UILabel m_lbl_Distance;
    public UILabel m_lbl_BonusRun;
    
    public Texture m_tx_CorrectTickMark;
    public Texture m_tx_WrongTickMark;
    public UITexture m_tx_FristTickMark;
    public UITexture m_tx_SecondTickMark;
    
    public UILabel m_lbl_RewardValueCoverDistance;
    public UILabel m_lbl_RewardValueBonusRun;
    
    public GameObject m_EarlyCharlie;
    
    public GameObject m_skipORnextButton;
    public GameObject m_RetryButton;
    

    // Use this for initialization
    void Start () {
       m_lbl_Distance.text = "Run : " + Settings.NinjaCoverDistance + " M";
       m_lbl_BonusRun.text = "Bonus Run : " + Settings.NinjaCollectCoines;
    }
    
    // Update is called once per frame
    void Update () {
        // Re-read every frame because the controller's Reset writes these Settings values after
        // the run ends.
        m_lbl_Distance.text = "Run : " + Settings.NinjaCoverDistance + " M";
        m_lbl_BonusRun.text = "Bonus Run : " + Settings.NinjaCollectCoines;
        
        // A challenge passes when the value meets or beats its target. For example, 500 against a
        // target of 500 shows the correct tick.
        if (Settings.NinjaCoverDistance >= Settings.ChallengeCoverDistance) {
            m_tx_FristTickMark.mainTexture = m_tx_CorrectTickMark;
        }
        else{
            m_tx_FristTickMark.mainTexture = m_tx_WrongTickMark;
        }
        
        if (Settings.NinjaCollectCoines >= Settings.ChallengeBonusRun) {
            m_tx_SecondTickMark.mainTexture = m_tx_CorrectTickMark;
        }
        else{
            m_tx_SecondTickMark.mainTexture = m_tx_WrongTickMark;
        }
        
        
        // The character challenge shows the character in place of the distance reward label. The
        // bonus-run reward always shows.
        if (Settings.isCharacterChallengeVisible) {
            m_EarlyCharlie.SetActive(true);
            m_lbl_RewardValueCoverDistance.gameObject.SetActive(false);
        }else{
            m_EarlyCharlie.SetActive(false);
            m_lbl_RewardValueCoverDistance.gameObject.SetActive(true);
            
            m_lbl_RewardValueCoverDistance.text = ""+Settings.RewardValueForCoverDistance;
        }
        m_lbl_RewardValueBonusRun.text = ""+Settings.RewardValueForBonusRun;
        
        // The null checks allow either button to be left unassigned.
        if (Settings.isHideSkipButtonOnLostAni) {
            if (m_skipORnextButton) {
                m_skipORnextButton.SetActive(false);
            }
            
            if (m_RetryButton) {
                m_RetryButton.SetActive(false);
            }
        }
    }
    
}

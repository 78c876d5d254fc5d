/*
 * Fills the post-race results popup as soon as it wakes: trophy amounts for the first three
 * places, the map name, one row per challenge, and coin totals that count up from zero.
 * AnimateNumber schedules one delayed coroutine per count step. Each step writes the label and
 * queues a counting sound through Invoke. The back button only hides the popup, so PopulateRewards
 * must be called again to refresh it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameOverRewardsPopup : MonoBehaviour
{
	public GameObject m_BackButton;
	public UILabel m_TrophiesEarned;
	public UILabel m_FirstPlaceTrophy;
	public UILabel m_SecondPlaceTrophy;
	public UILabel m_ThirdPlaceTrophy;

	public UILabel m_ChallengesMessage;
	public List<UIChallengeItem> m_ChallengesList;

	public UILabel m_MapName;

	public UILabel m_PowersCollected;
	public UILabel m_EarlyCompletion;
	public UILabel m_OpponentsHit;
	public UILabel m_HitByOpponents;
	public UILabel m_Deaths;

    /// <summary>
    /// Seconds spread across the steps of one count.
    /// </summary>
    private float _NumbersAnimationTime = 1.5f;

	// Filled as the screen wakes, while the race's stats are still there.
	void Awake()
	{
		PopulateRewards();
	}

	void Start ()
	{
		UIEventListener.Get(m_BackButton).onClick += OnBackSelect;
	}

    /// <summary>
    /// Starts val+1 coroutines, showing 0 through val, spaced at _NumbersAnimationTime/val. For val
    /// 3, the step is 0.5 seconds, and 0,1,2,3 appear at 0.5, 1.0, 1.5 and 2.0 seconds. A val of 0
    /// shows a single "0" with no sign after 0.1 seconds.
    /// </summary>
    void AnimateNumber(UILabel label, int val, string sign)
    {
        int index = 0;
        float time = val<=0? 0.1f :_NumbersAnimationTime / val;
        float currentTime=time;
        if (val == 0)
        {
            sign=string.Empty;
        }
        while (index<=val)
        {
            StartCoroutine(SetLabelValue(currentTime, label, index++, sign));
            currentTime += time;
        }
    }

    IEnumerator SetLabelValue(float delay, UILabel label, int val, string sign)
    {
        yield return new WaitForSeconds(delay);
        label.text = sign + val.ToString();
        // Each step plays one tick 0.1 seconds after the label changes.
        this.Invoke("PlayCoinsCounting", 0.1f);
    }

    void PlayCoinsCounting()
    {
        if (GameManager.Instance.m_bSoundFXOn)
        {
            // Requires the parent to carry both a MenuScript and an AudioSource.
            MenuScript menu = gameObject.transform.parent.GetComponent<MenuScript>();
            var source = gameObject.transform.parent.GetComponent<AudioSource>();
            source.PlayOneShot(menu.m_CoinCounting);
        }
    }

	public void PopulateRewards()
	{
        if (Settings.IsDetailedStatsEnabled)
        {
            // Detailed stats are uploaded only when the stats data is non-empty, and before the
            // screen reads them.
            string data = GameStats.GetDataToSync();
            if (!string.IsNullOrEmpty(data))
            {
                Coroutiner.StartCoroutine(AmazonS3.PostGameStats(data));
            }
        }

		var levelInfo = ZoneManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);
		GameStats stats = GameManager.Instance.m_HumanStats;

		// TrophiesAwarded must hold at least three entries.
		m_FirstPlaceTrophy.text = levelInfo.TrophiesAwarded[0].ToString();
		m_SecondPlaceTrophy.text = levelInfo.TrophiesAwarded[1].ToString();
		m_ThirdPlaceTrophy.text = levelInfo.TrophiesAwarded[2].ToString();
		m_MapName.text = levelInfo.MapName;

		int i = 0;
		// Clears and hides every slot first so slots left over from a previous race with more
		// challenges, a response or a faded look do not stay.
		foreach (UIChallengeItem item in m_ChallengesList)
		{
			item.m_ChallengeText.text = string.Empty;
			item.m_AwardCount.text = string.Empty;
			item.m_ChallengeResponse.gameObject.SetActive(false);
			item.m_TickMark.alpha = item.m_ChallengeText.alpha = item.m_ChallengeResponse.alpha = item.m_AwardCount.alpha = item.m_AwardIcon.alpha = 1f;
			item.gameObject.active = false;
		}

		bool anythingCompleted = false;

		// Challenges beyond the number of UI slots are not shown.
		foreach (ChallengeInfo info in stats.Challenges)
		{
			if (i < m_ChallengesList.Count)
			{
				var item = m_ChallengesList[i];
				item.m_ChallengeText.text = info.Description;
				item.m_AwardCount.text = info.AwardValue.ToString();
				item.m_TickMark.spriteName = info.IsCompleted ? "correct_icon" : "exclamation_icon";
				item.m_AwardIcon.spriteName = info.AwardType == "GEM" ? "popup_diamond" : "popup_trophy_price";
				item.gameObject.active = true;
				
				if(!info.IsCompleted)
				{
					item.m_ChallengeResponse.text = info.Message;
					item.m_ChallengeResponse.gameObject.SetActive(true);
				}

				// Challenges that were not completed in this race are drawn at half opacity.
				if (!info.IsRecentlyCompleted)
				{
					item.m_TickMark.color = new Color(item.m_TickMark.color.r, item.m_TickMark.color.g, item.m_TickMark.color.b, 0.5f);
					item.m_ChallengeText.color = new Color(item.m_ChallengeText.color.r, item.m_ChallengeText.color.g, item.m_ChallengeText.color.b, 0.5f);
					item.m_ChallengeResponse.color = new Color(item.m_ChallengeResponse.color.r, item.m_ChallengeResponse.color.g, item.m_ChallengeResponse.color.b, 0.5f);
					item.m_AwardCount.color = new Color(item.m_AwardCount.color.r, item.m_AwardCount.color.g, item.m_AwardCount.color.b, 0.5f);
					item.m_AwardIcon.color = new Color(item.m_AwardIcon.color.r, item.m_AwardIcon.color.g, item.m_AwardIcon.color.b, 0.5f);
				}
				else
				{
					anythingCompleted = true;
				}
				i++;
			}
		}

		int coinsLostToHits = GameManager.Instance.m_HumanStats.coins_earned_hit_by_opponents * -1;
		int coinsLostToDeaths = GameManager.Instance.m_HumanStats.coins_earned_deaths * -1;

        AnimateNumber(m_PowersCollected, GameManager.Instance.m_HumanStats.coins_earned_powers_collected, "+");
        AnimateNumber(m_EarlyCompletion, GameManager.Instance.m_HumanStats.coins_earned_early_completion, "+");
        AnimateNumber(m_OpponentsHit, GameManager.Instance.m_HumanStats.coins_earned_opponents_hit, "+");
        AnimateNumber(m_HitByOpponents, coinsLostToHits, "-");
        AnimateNumber(m_Deaths, coinsLostToDeaths, "-");
        AnimateNumber(m_TrophiesEarned, GameManager.Instance.m_HumanStats.coins_earned_in_race, "+");
	}

	void OnBackSelect(GameObject go)
	{
		Close();
	}

	void Close()
	{
        // Cancels any pending Invoke of Close, then hides the popup without destroying it.
        CancelInvoke("Close");
		gameObject.SetActive(false);
	}
}

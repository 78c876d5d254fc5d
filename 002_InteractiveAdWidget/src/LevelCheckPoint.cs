using UnityEngine;

/// <summary>
/// One level's button on the world map: the level number, a lock while the level is closed and a bar
/// of the share of its challenges completed. A tap asks the map (m_Target) to start the level.
/// </summary>
public class LevelCheckPoint : MonoBehaviour
{
	public LevelInfo m_LevelInfo;
	public GameObject m_Target;
	public UILabel m_LevelNumber;
	public GameObject m_LockIcon;
	public UISlider m_ProgressBar;

	public bool IsUnLocked { get; set; }

	void Start()
	{
		UIEventListener.Get(gameObject).onClick += OnCheckPointTap;
	}

	// The share of challenges completed, 0 to 1; the bar is full for more.
	public void SetProgress(float progress)
	{
		m_ProgressBar.value = progress;
	}

	public void PopulateCheckPoint()
	{
		m_LevelNumber.text = m_LevelInfo.LevelNumberStr;
		m_LockIcon.SetActive(!IsUnLocked);
		m_ProgressBar.gameObject.SetActive(IsUnLocked);
	}

	void OnCheckPointTap(GameObject go)
	{
		m_Target.SendMessage("OnLevelSelect", this, SendMessageOptions.DontRequireReceiver);
	}
}

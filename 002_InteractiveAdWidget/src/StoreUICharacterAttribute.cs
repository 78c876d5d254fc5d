using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One attribute row whose bar segments are filled in order.
/// </summary>
public class StoreUICharacterAttribute : MonoBehaviour
{
	public string m_sAttributeName;
	public UISprite m_Icon;
	public List<UISprite> m_ProgressBarList;
	
	// Use this for initialization
	void Start ()
	{
		
	}

	/// <summary>
	/// Sets the progress.
	/// </summary>
	/// <param name='progress'>
	/// Progress.
	/// </param>
	public void SetProgress(int progress)
	{
		int i = 0;
		foreach(UISprite sprite in m_ProgressBarList)
		{
			if(i>=progress)
				sprite.spriteName = "bar_fill_grey";
			else
				sprite.spriteName = "bar_fill_green";
			
			i++;
		}
	}
}

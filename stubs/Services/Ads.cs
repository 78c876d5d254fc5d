// Stand-ins for the project's ad wrappers (ad services): AdHandler and DFPAdHandler (interstitials) and
// JuneAdColony (rewarded video). No ad is shown; a callback for a closed ad runs at once.
using System;

public class AdHandler
{
	public static void ShowDFPAd(Action onClosed)
	{
		Util.Log("[Ads] no interstitial to show");
		onClosed();
	}
}

public class DFPAdHandler
{
	static DFPAdHandler _Instance;

	public static DFPAdHandler Instance
	{
		get
		{
			if (_Instance == null)
				_Instance = new DFPAdHandler();
			return _Instance;
		}
	}

	public void RequestInterstitial()
	{
	}
}

public class JuneAdColony
{
	static JuneAdColony _Instance;

	public static JuneAdColony getInstance()
	{
		if (_Instance == null)
			_Instance = new JuneAdColony();
		return _Instance;
	}

	public void Initialize()
	{
	}

	// No video is shown, so none is watched to the end.
	public void PlayV4VCAd(bool showPrePopup, bool showPostPopup, Action<bool> onFinished)
	{
		Util.Log("[Ads] no rewarded video to show");
		onFinished(false);
	}
}

// Stand-in for the Everyplay SDK (gameplay video recording and sharing): nothing is recorded, so the
// sharing window says there is no video, with the metadata the game gave it.
using System.Collections.Generic;

public class Everyplay
{
	static Everyplay _SharedInstance;

	Dictionary<string, object> m_Metadata = new Dictionary<string, object>();

	public static Everyplay SharedInstance
	{
		get
		{
			if (_SharedInstance == null)
				_SharedInstance = new Everyplay();
			return _SharedInstance;
		}
	}

	public void SetMetadata(string key, object value)
	{
		m_Metadata[key] = value;
	}

	public static void ShowSharingModal()
	{
		List<string> metadata = new List<string>();
		foreach (KeyValuePair<string, object> pair in SharedInstance.m_Metadata)
			metadata.Add(pair.Key + " " + pair.Value);
		Util.Log("[Everyplay] no video recorded to share (" + string.Join(", ", metadata.ToArray()) + ")");
	}

	public static void PauseRecording()
	{
	}

	public static void ResumeRecording()
	{
	}

	public static void StopRecording()
	{
	}
}

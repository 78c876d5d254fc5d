// Stand-in for the Everyplay SDK (gameplay video recording and sharing): nothing is recorded.
public class Everyplay
{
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

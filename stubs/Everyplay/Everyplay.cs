// Stand-in for the Everyplay SDK (replay recording and sharing): not supported here, so nothing is ever recorded or played.
public class Everyplay
{
	static Everyplay sharedInstance = new Everyplay();

	public static Everyplay SharedInstance
	{
		get { return sharedInstance; }
	}

	public bool IsSupported()
	{
		return false;
	}

	public bool IsRecording()
	{
		return false;
	}

	public bool IsPaused()
	{
		return false;
	}

	public void StartRecording()
	{
	}

	public void StopRecording()
	{
	}

	public void PauseRecording()
	{
	}

	public void ResumeRecording()
	{
	}

	public void PlayLastRecording()
	{
	}

	public void SetMetadata(string key, object val)
	{
	}
}

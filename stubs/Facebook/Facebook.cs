// Stand-in for the Facebook plugin that shares a victory: nobody is signed in here, so every post fails and the
// failure is raised to whoever listens for it.
using System;

public static class Facebook
{
	public static event Action<string> postFailedEvent;

	public static void postMessage(string message)
	{
		if (postFailedEvent != null)
		{
			postFailedEvent("not signed in; \"" + message + "\" not posted");
		}
	}
}

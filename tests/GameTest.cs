using System;
using System.IO;
using UnityEngine;

// Each test starts on an empty scene with its own save folder.
public abstract class GameTest : IDisposable
{
	readonly string saveDir = Path.Combine(Path.GetTempPath(), "swat-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("SWAT_SAVE_DIR", saveDir);
		PlayerPrefs.Reload();
		PlayerLoop.Reset();
		PlayerLoop.quitRequested = false;
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.RunFrame();
		}
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		if (Directory.Exists(saveDir))
		{
			Directory.Delete(saveDir, true);
		}
	}
}

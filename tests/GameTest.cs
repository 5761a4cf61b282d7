using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Each test starts as a new run of the program: an empty scene, the game's statics as they first were, its own save folder.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Values the game's statics held when the first test started, taken once per process and put
	/// back before every test.
	/// </summary>
	static List<KeyValuePair<FieldInfo, object>> firstStatics;

	/// <summary>
	/// A fresh folder for each test, so saves never carry from one test to the next.
	/// </summary>
	readonly string saveDir = Path.Combine(Path.GetTempPath(), "swat-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("SWAT_SAVE_DIR", saveDir);
		PlayerPrefs.Reload();
		PlayerLoop.Reset();
		ResetStatics();
		UnityEngine.Random.seed = 1;
		// Zeroed here so each test's check of errorCount counts only its own errors.
		Debug.errorCount = 0;
	}

	// The game keeps its state in statics; the engine's own are reset by PlayerLoop.Reset.
	static void ResetStatics()
	{
		if (firstStatics == null)
		{
			firstStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(Play).Assembly.GetTypes())
			{
				// Open generic types are skipped, as their statics can't be read without type
				// arguments.
				if (type.Namespace == "UnityEngine" || type.ContainsGenericParameters)
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsLiteral && !field.IsInitOnly)
					{
						// Lists, arrays and dictionaries are copied when taken and again when put
						// back, so no test changes the kept values; any other object is shared,
						// and changes to its fields carry over.
						firstStatics.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> first in firstStatics)
		{
			first.Key.SetValue(null, Copy(first.Value));
		}
	}

	static object Copy(object value)
	{
		if (value is Array)
		{
			return ((Array)value).Clone();
		}
		if (value is IList || value is IDictionary)
		{
			return Activator.CreateInstance(value.GetType(), value);
		}
		return value;
	}

	protected static void Tap(string path)
	{
		Assert.Null(Play.Run("tap " + path));
	}

	// a tap that slides the menu to another panel, then the frames the slide takes
	protected static void Jump(string path)
	{
		Tap(path);
		Play.Run("frames 45");
	}

	protected static void Type(string text)
	{
		Play.Run("type " + text);
		Play.Run("enter");
	}

	protected static string Panel()
	{
		return Play.Run("field Slider MetroUISlider currPanelName");
	}

	protected static string Text(string path)
	{
		return Play.Run("field " + path + " TextMesh text");
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PlayerLoop.RunFrame();
		}
	}

	// the typed quit (Unity destroys the scene and writes the prefs), maybe a save file lost, and a new run of the menu
	protected void QuitAndStart(string lostFile = null)
	{
		Play.Run("quit");
		PlayerLoop.ApplicationQuit();
		// The file goes only after the quit has written the prefs, so the new run starts without
		// it.
		if (lostFile != null)
		{
			File.Delete(Path.Combine(saveDir, lostFile));
		}
		PlayerLoop.Reset();
		PlayerPrefs.Reload();
		ResetStatics();
		Play.Start("MetroUI");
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

// Stand-in for the ClockStone Audio Toolkit's AudioController: nothing is heard; keeps categories' volume and pitch, the music playlist and current music; Play returns a real AudioObject.
using System.Collections.Generic;
using UnityEngine;

// It stays across scenes; with no controller in the scene a call does nothing and Play returns null.
public class AudioController : SingletonMonoBehaviour<AudioController>
{
	public string[] musicPlaylist = new string[0];

	Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
	Dictionary<string, float> categoryPitches = new Dictionary<string, float>();
	AudioObject currentMusic;

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	static AudioController controller
	{
		get
		{
			AudioController c = Instance;
			if (c == null)
			{
				Debug.LogWarning("AudioController: no AudioController in the scene");
			}
			return c;
		}
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		AudioController c = controller;
		if (c != null)
		{
			c.categoryVolumes[category] = volume;
		}
	}

	public static float GetCategoryVolume(string category)
	{
		AudioController c = controller;
		float volume;
		return (c != null && c.categoryVolumes.TryGetValue(category, out volume)) ? volume : 1f;
	}

	public static void SetCategoryPitch(string category, float pitch)
	{
		AudioController c = controller;
		if (c != null)
		{
			c.categoryPitches[category] = pitch;
		}
	}

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, 1f, 0f);
	}

	public static AudioObject Play(string audioID, float volume)
	{
		return Play(audioID, volume, 0f);
	}

	public static AudioObject Play(string audioID, float volume, float delay)
	{
		return Play(audioID, null, Vector3.zero, volume, delay);
	}

	public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay)
	{
		return Play(audioID, parentObj, parentObj.position, volume, delay);
	}

	public static AudioObject Play(string audioID, Vector3 worldPosition)
	{
		return Play(audioID, null, worldPosition, 1f, 0f);
	}

	static AudioObject Play(string audioID, Transform parentObj, Vector3 worldPosition, float volume, float delay)
	{
		if (controller == null)
		{
			return null;
		}
		GameObject soundObject = new GameObject("AudioObject " + audioID);
		soundObject.transform.position = worldPosition;
		if (parentObj != null)
		{
			soundObject.transform.parent = parentObj;
		}
		AudioObject audioObject = soundObject.AddComponent<AudioObject>();
		audioObject.audioID = audioID;
		audioObject.volume = volume;
		audioObject.delay = delay;
		audioObject.playStartTime = Time.realtimeSinceStartup;
		return audioObject;
	}

	public static void Stop(string audioID)
	{
		foreach (AudioObject audioObject in (AudioObject[])FindObjectsOfType(typeof(AudioObject)))
		{
			if (audioObject.audioID == audioID)
			{
				Destroy(audioObject.gameObject);
			}
		}
	}

	public static AudioObject PlayMusic(string audioID)
	{
		AudioController c = controller;
		if (c == null)
		{
			return null;
		}
		StopMusic();
		// music plays on the controller's object, so it goes on across scenes as the controller does
		c.currentMusic = Play(audioID, c.transform, 1f, 0f);
		return c.currentMusic;
	}

	public static void StopMusic()
	{
		StopMusic(0f);
	}

	public static void StopMusic(float fadeOut)
	{
		AudioController c = controller;
		if (c != null && c.currentMusic != null)
		{
			Destroy(c.currentMusic.gameObject, fadeOut);
			c.currentMusic = null;
		}
	}

	public static AudioObject GetCurrentMusic()
	{
		AudioController c = controller;
		return (c != null) ? c.currentMusic : null;
	}

	public static void SetMusicPlaylist(string[] playlist)
	{
		AudioController c = controller;
		if (c != null)
		{
			c.musicPlaylist = playlist;
		}
	}

	public static string[] GetMusicPlaylist()
	{
		AudioController c = controller;
		return (c != null) ? c.musicPlaylist : null;
	}

	// plays the playlist from its first track (tracks have no length here, so it stays on that track)
	public static AudioObject PlayMusicPlaylist()
	{
		AudioController c = controller;
		if (c == null || c.musicPlaylist.Length == 0)
		{
			return null;
		}
		return PlayMusic(c.musicPlaylist[0]);
	}
}

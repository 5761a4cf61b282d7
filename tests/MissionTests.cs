/*
 * Checks that an ambient sound played through the audio manager reports volume 1, though set to 3,
 * and falls silent once time nearly stops.
 */
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
	[Fact]
	public void AmbientSoundFallsSilentWhileTimeIsStopped()
	{
		new GameObject("AudioManager", typeof(AudioController));
		AmbientSound ambient = new GameObject("Rain", typeof(AmbientSound)).GetComponent<AmbientSound>();
		ambient.sfxName = "Rain";
		ambient.volume = 3;
		Frames(1);
		AudioObject playing = (AudioObject)Object.FindObjectOfType(typeof(AudioObject));
		Assert.Equal("Rain", playing.audioID);
		Assert.Equal(1f, playing.volume);

		Time.timeScale = 0.01f;
		Frames(1);
		Assert.Equal(0f, playing.volume);
	}
}

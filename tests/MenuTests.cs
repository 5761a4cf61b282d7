using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void SliderRestoresItsSavedVolumeAndSavesItWhenDestroyed()
	{
		new GameObject("AudioManager", typeof(AudioController));
		PlayerPrefs.SetFloat("Slider_Music", 0.25f);
		GameObject music = new GameObject("Music", typeof(UISlider), typeof(MetroSliderSave));
		music.GetComponent<MetroSliderSave>().music = true;
		Frames(1);
		Assert.Equal(0.25f, music.GetComponent<UISlider>().sliderValue);
		Assert.Equal(0.25f, AudioController.GetCategoryVolume("Music"));

		GameObject sfx = new GameObject("Sfx", typeof(UISlider), typeof(MetroSliderSave));
		Frames(1);
		Assert.Equal(1f, AudioController.GetCategoryVolume("Explosion"));
		sfx.GetComponent<UISlider>().sliderValue = 0.5f;
		Object.Destroy(sfx);
		Frames(1);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("Slider_Sfx"));
	}

	[Fact]
	public void WidgetMarkedForAndroidHidesItself()
	{
		GameObject widget = new GameObject("RestoreButton", typeof(MetroHideOnAndroid));
		GameObject kept = new GameObject("OtherButton", typeof(MetroHideOnAndroid));
		kept.GetComponent<MetroHideOnAndroid>().hideAndroid = false;
		Frames(1);
		Assert.False(widget.activeSelf);
		Assert.True(kept.activeSelf);
	}
}

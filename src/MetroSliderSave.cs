/*
 * Restores a UISlider's value from PlayerPrefs under "Slider_" plus the object's name, with 1 as
 * the default. It applies that value to the music category, or to both SFX and Explosion, and
 * OnDestroy writes the value back under the same key.
 */
using UnityEngine;

public class MetroSliderSave : MonoBehaviour
{
	public bool music; //true if is music slider, false if not
	
	void Start()
	{
		UISlider slider = GetComponent<UISlider>();
		if (slider)
		{
			slider.sliderValue = PlayerPrefs.GetFloat("Slider_" + gameObject.name, 1);
			if (music)
			{
				AudioController.SetCategoryVolume("Music", slider.sliderValue);
			}
			else
			{
				AudioController.SetCategoryVolume("SFX", slider.sliderValue);
				AudioController.SetCategoryVolume("Explosion", slider.sliderValue);
			}
		}
	}
	
	void OnDestroy()
	{
		if (GetComponent<UISlider>())
		{
			PlayerPrefs.SetFloat("Slider_" + gameObject.name, GetComponent<UISlider>().sliderValue);
		}
	}
}

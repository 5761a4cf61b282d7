// Stand-in for NGUI 2.x UISlider: keeps its value (0..1) as `sliderValue` (nothing is drawn or dragged).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		// No change handler is called here; NGUI's slider notifies its event receiver whenever the
		// value changes.
		set { rawValue = Mathf.Clamp01(value); }
	}
}

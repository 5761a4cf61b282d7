using UnityEngine;

/// The button that opens (or closes) the full screen view it belongs to
[AddComponentMenu("MetroUI/Full Screen Button")]
public class MetroFullScreenButton : MonoBehaviour
{
	void OnClick()
	{
		if(MetroUISlider.Instance.NotScrolling())
		{
			MetroFullscreenView[] views = FindObjectsOfType(typeof(MetroFullscreenView)) as MetroFullscreenView[];
			for(int i = 0; i < views.Length; i++)
			{
				if(views[i].onButton == this)
				{
					views[i].fullScreenUpButtonPressed();
				}
				else if(views[i].offButton == this)
				{
					views[i].fullScreenDownButtonPressed();
				}
			}
		}
	}
}

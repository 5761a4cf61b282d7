using UnityEngine;

public class MetroNotifyConsumableChanges : MonoBehaviour
{
	/// <summary>
	/// Once the flag is 1 the component stays off; a different key name would make it run again.
	/// </summary>
	void Start()
	{
		int shownNotification = PlayerPrefs.GetInt("ShownConsumableChange1", 0);
		
		if(shownNotification == 1)
		{
			this.enabled = false;
		}
	}
	
	void Update ()
	{
		// Sets the flag the first time either consumable panel is current.
		string currPanel = MetroUISlider.Instance.GetCurrPanel();
		
		//show the notification panel when the player looks at the options for consumables
		if(currPanel == "ConsumableSelectPanel" || currPanel == "MarketConsumablesPanel")
		{
			int shownNotification = PlayerPrefs.GetInt("ShownConsumableChange1", 0);
			if(shownNotification == 0)
			{
				PlayerPrefs.SetInt("ShownConsumableChange1", 1);
				this.enabled = false;
			}
		}
	}
}

using UnityEngine;

/// Keeps the soldier being equipped: the one whose panel was shown last
[AddComponentMenu("MetroUI/Equip Tab")]
public class MetroEquipTab : MonoBehaviour
{
	public static MetroEquipTab Instance = null;
	
	public int soldierID;
	public string[] soldierPanels;		// panels of soldiers 1 - 4
	
	void Awake()
	{
		Instance = this;
	}
	
	void Update()
	{
		string currPanel = MetroUISlider.Instance.GetCurrPanel();
		for(int i = 0; i < soldierPanels.Length; i++)
		{
			if(soldierPanels[i] == currPanel)
			{
				soldierID = i + 1;
			}
		}
	}
}

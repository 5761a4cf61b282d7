/*
 * Runs the header bar, which shows silver and star totals from MetroData. It keeps name-to-text
 * replacements that it applies to breadcrumb strings, and finds numbered label buttons whose
 * state, text and jump target callers set by zero-based index. Awake registers the static Instance
 * and performs a one-time refund of five consumables into silver, guarded by a PlayerPrefs flag.
 * It then caches the labels and buttons and refreshes the bar.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("MetroUI/Header Bar")]
public class MetroHeaderBar : MonoBehaviour
{
	private int silver = 0;
	private string crumbs;
	private UILabel labelSilver;
	private UILabel labelStars;
	private List<GameObject> labelButtons = new List<GameObject>();
	/// <summary>
	/// keys and values are parallel lists, so the same index always pairs a name with its text.
	/// </summary>
	private List<string> keys = new List<string>();
	private List<string> values = new List<string>();
	
	public static MetroHeaderBar Instance = null;
	
	public int Silver
	{
		get { return silver; }
		set
		{
			silver = value;
			labelSilver.text = silver.ToString();
		}
	}
	
	void Awake()
	{
		Instance = this;
		
		// The flag is written before the refund is computed, so the refund runs only once per
		// PlayerPrefs store. The refund is the sum of each held count times the item's silverCost.
		// For example, 3 of an item costing 50 adds 150.
		if (!PlayerPrefs.HasKey("InventoryRefund")) {
			PlayerPrefs.SetInt("InventoryRefund", 1);
			
			MetroListDataItem conItem1 = MetroData.Instance.Get("Consumables", "conGenericFlashGrenade");
			MetroListDataItem conItem2 = MetroData.Instance.Get("Consumables", "conGenericFragGrenade");
			MetroListDataItem conItem3 = MetroData.Instance.Get("Consumables", "conGenericMedpack");
			MetroListDataItem conItem4 = MetroData.Instance.Get("Consumables", "conLargeMedpack");
			MetroListDataItem conItem5 = MetroData.Instance.Get("Consumables", "conSickNastyEnergyDrink");
			
			MetroSaveDataInventory save_inv = MetroData.Instance.CreateInventoryObject();
			int count1 = save_inv.HasItem("conGenericFlashGrenade");
			int count2 = save_inv.HasItem("conGenericFragGrenade");
			int count3 = save_inv.HasItem("conGenericMedpack");
			int count4 = save_inv.HasItem("conLargeMedpack");
			int count5 = save_inv.HasItem("conSickNastyEnergyDrink");
			
			int total = 0;
			total += count1 * conItem1.silverCost;
			total += count2 * conItem2.silverCost;
			total += count3 * conItem3.silverCost;
			total += count4 * conItem4.silverCost;
			total += count5 * conItem5.silverCost;
			
			MetroData.Instance.Silver += total;
		}
		// The labels must be found before UpdateBar runs, because the Silver setter and UpdateBar
		// write to them.
		labelSilver = MetroHelper.GetComponent<UILabel>(transform, "SilverLabel");
		labelStars = MetroHelper.GetComponent<UILabel>(transform, "StarsLabel");
		SetReplacer("soldier1", "Ted Twiddler");
		SetReplacer("soldier2", "Dude Tree-Eater");
		SetReplacer("soldier3", "Sadie Hawkins");
		SetReplacer("soldier4", "Some Otherguy");
		UpdateBar();
		
		// Buttons named LabelButton1, LabelButton2 and so on are collected until the first missing
		// number. List index 0 is therefore LabelButton1, and a gap in the numbering ends the
		// scan.
		int count = 1;
		labelButtons.Clear();
		while (true) {
			Transform child = MetroHelper.GetChild(transform, "LabelButton" + count);
			if (child == null) {
				break;
			}
			labelButtons.Add(child.gameObject);
			count++;
		}
	}
	
	/// <summary>
	/// An existing name has its text overwritten; a new name is appended.
	/// </summary>
	public void SetReplacer(string aName, string aValue)
	{
		int index = GetKey(aName);
		if (index != -1) {
			values[index] = aValue;
		} else {
			keys.Add(aName);
			values.Add(aValue);
		}
	}
	
	int GetKey(string aName)
	{
		for (int n = 0; n < keys.Count; n++) {
			if (keys[n] == aName) {
				return n;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Each "{name}" in the text is replaced by its stored value, in the order the names were
	/// added. For example, "{soldier1}" becomes the text set for soldier1 in Awake.
	/// </summary>
	public void SetCrumbs(string aCrumbs)
	{
		for (int n = 0; n < keys.Count; n++) {
			aCrumbs = aCrumbs.Replace("{" + keys[n] + "}", values[n]);
		}
		crumbs = aCrumbs;
	}
	
	public void SetNavButtonsEnabled(bool aEnabled)
	{
		for (int n = 0; n < labelButtons.Count; n++) {
			labelButtons[n].GetComponent<MetroColorIfPanel>().buttonDisabled = !aEnabled;
			labelButtons[n].GetComponent<MetroJumpToEvent>().enabled         = aEnabled;
		}
	}
	
	/// <summary>
	/// The index must lie within the buttons found in Awake; List indexing throws
	/// ArgumentOutOfRangeException otherwise.
	/// </summary>
	public void SetNavButtonEnabled(int aZeroBasedButtonID, bool aEnabled)
	{
		labelButtons[aZeroBasedButtonID].GetComponent<MetroColorIfPanel>().buttonDisabled = !aEnabled;
		labelButtons[aZeroBasedButtonID].GetComponent<MetroJumpToEvent>().enabled         = aEnabled;
	}
	
	public void SetNavButton(int aZeroBasedButtonID, string aText, string aJumpPanel)
	{
		labelButtons[aZeroBasedButtonID].GetComponent<MetroColorIfPanel>().buttonDisabled = false;
		labelButtons[aZeroBasedButtonID].GetComponent<MetroJumpToEvent>().enabled         = true;
		labelButtons[aZeroBasedButtonID].GetComponent<MetroJumpToEvent>().panelName       = aJumpPanel;
		labelButtons[aZeroBasedButtonID].GetComponent<UILabel>().text                     = aText;
	}
	
	/// <summary>
	/// Also copies the star total into PlayerValues.totalStars, which other code reads.
	/// </summary>
	public void UpdateBar()
	{
		Silver = MetroData.Instance.Silver;
		PlayerValues.totalStars = MetroData.Instance.CreateMissionObject().GetTotalStars();
		labelStars.text = PlayerValues.totalStars.ToString();
	}
}

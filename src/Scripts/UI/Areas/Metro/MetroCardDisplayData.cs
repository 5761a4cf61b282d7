/*
 * Holds what one list card shows: name, icon sprite and atlas, subtext, short description, per-use
 * silver cost and a wrench flag. Optional fields default to empty, zero or false.
 */
using UnityEngine;

public class MetroCardDisplayData
{
	public string iconName;
	public UIAtlas atlas;
	public string name;
	public string subText;
	public string shortDescription;
	public int silverCost;
	public bool showWrench;
	
	public MetroCardDisplayData(string aName, UIAtlas aAtlas, string aIconName, string aSubtext = "", bool aShowWrench = false, string aShortDescription = "", int aSilverCost = 0)
	{
		name = aName;
		atlas = aAtlas;
		iconName = aIconName;
		subText = aSubtext;
		showWrench = aShowWrench;
		shortDescription = aShortDescription;
		silverCost = aSilverCost;
	}
}

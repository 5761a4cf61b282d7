/*
 * Describes a helmet, uniform or vest as a shop item with two stat rows, mobility from weight and
 * health, keeping indices 0 and 1 consistent across the name, text and bar methods.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Data Gear")]
public class MetroListDataGear : MetroListDataItem 
{
	public enum GearType
	{
		Helmet,
		Uniform,
		Vest,
	}
	
	public float weight;
	public float health;
	public GearType gearType;
	
	public override int GetStatCount()
	{
		return 2;
	}
	
	public override string GetStatName(int aIndex)
	{
		switch(aIndex)
		{
			case 0:
		    {
				return LocStrings.strings["mobility"];
			}
			case 1:
		    {
				return LocStrings.strings["health"];
			}
		}
		
		return "Error";
	}
	
	public override string GetStatDesc(int aIndex)
	{
		switch(aIndex)
		{
			case 0:
		    {
				// The weight sign is inverted for display, so a negative weight reads as a
				// mobility gain.
				if(weight <= 0)
				{
					return "+" + Mathf.Abs(weight); 
				}
				else
				{
					return "-" + Mathf.Abs(weight); 
				}
			}
			case 1:
		    {
				if(health >= 0)
				{
					return "+" + health;
				}
				else
				{
					return "-" + Mathf.Abs(health);
				}
			}
		}
		
		return string.Empty;
	}
	
	public override float GetStatValue(int aIndex)
	{
		switch(aIndex)
		{
			case 0:
		    {
				// Inverted range: weight -50 gives a full bar and weight 50 an empty one.
				float retVal = (weight + 50.0f) / 100.0f;
				retVal = 1.0f - retVal;
				retVal = Mathf.Clamp(retVal, 0, 1);
				
				return retVal;
			}
			case 1:
		    {
				// Health -50..50 maps to 0..1; health 25 gives 0.75.
				float retVal = (health + 50.0f) / 100.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return retVal;
			}
		}
		
		return 0;
	}
}

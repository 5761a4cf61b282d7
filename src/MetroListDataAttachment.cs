/*
 * Describes a weapon attachment as a shop list item and turns its five raw modifiers into the stat
 * rows that MetroListDataItem exposes. attachmentType decides which rows exist. GetStatCount gives
 * the row count, and GetStatName, GetStatDesc and GetStatValue must all agree on the same index
 * order for that type. GetStatDesc formats signed text, while GetStatValue maps each modifier onto
 * a clamped 0 to 1 bar.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Data Attachment")]
public class MetroListDataAttachment : MetroListDataItem 
{
	/// <summary>
	/// Selects the stat layout: GasSystem shows five rows, Suppressor four, Trigger three, and
	/// Grip, IRDevice, Light and Optic only accuracy and mobility.
	/// </summary>
	public enum AttachmentType
	{
		Grip,
		Optic,
		Suppressor,
		IRDevice,
		Trigger,
		Light,
		GasSystem,
	}
	
	/// <summary>
	/// Signed modifiers. weight is shown as mobility, so a negative weight counts as a gain, and
	/// fireDelay is shown as rate of fire.
	/// </summary>
	public int accuracy;
	public float weight;
	public float noise;
	public float damage;
	public float fireDelay;
	public AttachmentType attachmentType;
	
	public string internalAttachmentId;
	
	/// <summary>
	/// These counts must match the index cases in the three stat methods; a value outside the
	/// listed cases falls through to 5.
	/// </summary>
	public override int GetStatCount()
	{
		switch(attachmentType)
		{
			case AttachmentType.GasSystem:
		    {
				return 5;
			}
			case AttachmentType.Grip:
		    {
				return 2;
			}
			case AttachmentType.IRDevice:
		    {
				return 2;
			}
			case AttachmentType.Light:
		    {
				return 2;
			}
			case AttachmentType.Optic:
		    {
				return 2;
			}
			case AttachmentType.Suppressor:
		    {
				return 4;
			}
			case AttachmentType.Trigger:
		    {
				return 3;
			}
		}
		
		return 5;
	}
	
	/// <summary>
	/// Index order per type: GasSystem is accuracy, mobility, noise, damage, rate of fire;
	/// Suppressor drops rate of fire; Trigger is accuracy, noise, rate of fire.
	/// </summary>
	public override string GetStatName(int aIndex)
	{
		if(attachmentType == AttachmentType.GasSystem)
		{
			switch(aIndex)
			{
				case 0:
			    {
					return LocStrings.strings["accuracy"];
				}
				case 1:
			    {
					return LocStrings.strings["mobility"];
				}
				case 2:
			    {
					return LocStrings.strings["noise"];
				}
				case 3:
			    {
					return LocStrings.strings["damage"];
				}
				case 4:
			    {
					return LocStrings.strings["rateOfFire"];
				}
			}
		}
		else if(attachmentType == AttachmentType.Grip || attachmentType == AttachmentType.IRDevice || attachmentType == AttachmentType.Light || attachmentType == AttachmentType.Optic)
		{
			switch(aIndex)
			{
				case 0:
			    {
					return LocStrings.strings["accuracy"];
				}
				case 1:
			    {
					return LocStrings.strings["mobility"];
				}
			}
		}
		else if(attachmentType == AttachmentType.Suppressor)
		{
			switch(aIndex)
			{
				case 0:
			    {
					return LocStrings.strings["accuracy"];
				}
				case 1:
			    {
					return LocStrings.strings["mobility"];
				}
				case 2:
			    {
					return LocStrings.strings["noise"];
				}
				case 3:
			    {
					return LocStrings.strings["damage"];
				}
			}
		}
		else if(attachmentType == AttachmentType.Trigger)
		{
			switch(aIndex)
			{
				case 0:
			    {
					return LocStrings.strings["accuracy"];
				}
				case 1:
			    {
					return LocStrings.strings["noise"];
				}
				case 2:
			    {
					return LocStrings.strings["rateOfFire"];
				}
			}
		}
		
		// Reached for any index the chosen type does not list.
		return "Error";
	}
	
	/// <summary>
	/// Each row prints a sign followed by the magnitude; an unknown index or type gives an empty
	/// string.
	/// </summary>
	public override string GetStatDesc(int aIndex)
	{
		if(attachmentType == AttachmentType.GasSystem)
		{
			switch(aIndex)
			{
				case 0:
			    {
					if(accuracy >= 0)
					{
						return "+" + accuracy;
					}
					else
					{
						return "-" + Mathf.Abs(accuracy);
					}
				}
				case 1:
			    {
					// The sign is inverted for weight: weight -5 prints "+5", weight 5 prints
					// "-5", and zero prints "+0".
					if(weight <= 0)
					{
						return "+" + Mathf.Abs(weight);
					}
					else
					{
						return "-" + Mathf.Abs(weight);
					}
				}
				case 2:
			    {
					// Noise is shown scaled by 12, so noise 0.25 prints "+3".
					if(noise >= 0)
					{
						return "+" + noise * 12;
					}
					else
					{
						return "-" + Mathf.Abs(noise * 12);
					}
				}
				case 3:
			    {
					if(damage >= 0)
					{
						return "+" + damage;
					}
					else
					{
						return "-" + Mathf.Abs(damage);
					}
				}
				case 4:
			    {
					if(fireDelay >= 0)
					{
						return "+" + fireDelay + " " + LocStrings.strings["rateOfFireUnits"];
					}
					else
					{
						return "-" + Mathf.Abs(fireDelay) + " " + LocStrings.strings["rateOfFireUnits"];
					}
				}
			}
		}
		else if(attachmentType == AttachmentType.Grip || attachmentType == AttachmentType.IRDevice || attachmentType == AttachmentType.Light || attachmentType == AttachmentType.Optic)
		{
			switch(aIndex)
			{
				case 0:
			    {
					if(accuracy >= 0)
					{
						return "+" + accuracy;
					}
					else
					{
						return "-" + Mathf.Abs(accuracy);
					}
				}
				case 1:
			    {
					if(weight <= 0)
					{
						return "+" + Mathf.Abs(weight);
					}
					else
					{
						return "-" + Mathf.Abs(weight);
					}
				}
			}
		}
		else if(attachmentType == AttachmentType.Suppressor)
		{
			switch(aIndex)
			{
				case 0:
			    {
					if(accuracy >= 0)
					{
						return "+" + accuracy;
					}
					else
					{
						return "-" + Mathf.Abs(accuracy);
					}
				}
				case 1:
			    {
					if(weight <= 0)
					{
						return "+" + Mathf.Abs(weight);
					}
					else
					{
						return "-" + Mathf.Abs(weight);
					}
				}
				case 2:
			    {
					if(noise >= 0)
					{
						return "+" + noise * 12;
					}
					else
					{
						return "-" + Mathf.Abs(noise * 12);
					}
				}
				case 3:
			    {
					if(damage >= 0)
					{
						return "+" + damage;
					}
					else
					{
						return "-" + Mathf.Abs(damage);
					}
				}
			}
		}
		else if(attachmentType  == AttachmentType.Trigger)
		{
			switch(aIndex)
			{
				case 0:
			    {
					if(accuracy >= 0)
					{
						return "+" + accuracy;
					}
					else
					{
						return "-" + Mathf.Abs(accuracy);
					}
				}
				case 1:
			    {
					if(noise >= 0)
					{
						return "+" + noise * 12;
					}
					else
					{
						return "-" + Mathf.Abs(noise * 12);
					}
				}
				case 2:
			    {
					if(fireDelay >= 0)
					{
						return "+" + fireDelay + " " + LocStrings.strings["rateOfFireUnits"];
					}
					else
					{
						return "-" + Mathf.Abs(fireDelay) + " " + LocStrings.strings["rateOfFireUnits"];
					}
				}
			}
		}
		
		return string.Empty;
	}
	
	public override float GetStatValue(int aIndex)
	{
		// Trigger rows 0, 1, 2 are accuracy, noise and rate of fire, so doubling maps them onto
		// cases 0, 2, 4; every other type uses the index as is.
		switch(attachmentType == AttachmentType.Trigger ? aIndex * 2 : aIndex)
		{
			case 0:
		    {
				// Accuracy -20..20 maps to 0..1; accuracy 10 gives 30/40 = 0.75.
				float retVal = ((float)accuracy + 20.0f) / 40.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				
				return retVal;
			}
			case 1:
		    {
				// Inverted so that lighter fills more: weight -10 gives 0.4, then 1 - 0.4 = 0.6.
				float retVal = (weight + 50.0f) / 100.0f;
				
				retVal = 1.0f - retVal;
				retVal = Mathf.Clamp(retVal, 0, 1);
				
				return retVal;
			}
			case 2:
		    {
				// Noise -0.5..0.5 maps to 0..1; noise 0.2 gives 0.7.
				float retVal = noise + 0.5f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return retVal;
			}
			case 3:
		    {
				// Damage -30..30 maps to 0..1; damage 6 gives 36/60 = 0.6.
				float retVal = (damage + 30.0f) / 60.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return retVal;
			}
			case 4:
		    {
				float retVal = fireDelay;
				
				// fireDelay -0.3..0.3 maps to 0..1 and is then inverted, so a shorter delay fills
				// more: -0.15 gives 0.25, returned as 0.75.
				retVal = (retVal + 0.3f) / 0.6f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return 1.0f - retVal;
			}
		}
		
		// An unknown index draws an empty bar.
		return 0;
	}
	
	
}

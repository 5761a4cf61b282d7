/*
 * Describes a gun in the shop: its current and base stats, range, the attachment slots it offers,
 * and the includedParts record that the base class's addGun stores in the gun database when the
 * gun is bought. It exposes six stat rows. GetStatDesc formats rounded text, and GetStatValue maps
 * each stat onto a clamped 0 to 1 bar with its own scale. Equipping assigns the gun to one member
 * of the current squad.
 */
using UnityEngine;
using System;

[AddComponentMenu("MetroUI/Data Weapon")]
public class MetroListDataWeapon : MetroListDataItem 
{
	public Gun.gunType myType;
	
	public MetroGunSaveInfo includedParts;
	
	public bool suppressorSlot;
	public bool triggerSlot;
	public bool gripSlot;
	public bool opticSlot;
	public bool irSlot;
	public bool lightSlot;
	public bool gasSystemSlot;
	
	public int accuracy;
	public int baseAccuracy;
	public float weight;
	public float baseWeight;
	public float noise;
	public float baseNoise;
	public float damage;
	public float baseDamage;
	public float fireDelay;
	public float baseFireDelay;
	public float range = 50;
	
	public bool usesBaseStats;
	
	public override int GetStatCount()
	{
		return 6;
	}
	
	public override string GetStatName(int aIndex)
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
			case 5:
		    {
				return LocStrings.strings["range"];
			}
		}
		
		return "Error";
	}
	
	/// <summary>
	/// Values are rounded to two decimals. Accuracy and mobility carry a sign, with mobility
	/// inverted from weight. Noise is shown times 12 and damage as is, and both read "0" when
	/// negative. A fireDelay under 0.01 reads as ".01", and range is printed raw with its unit.
	/// </summary>
	public override string GetStatDesc(int aIndex)
	{
		switch(aIndex)
		{
			case 0:
		    {
				if(accuracy >= 0)
				{
					if(usesBaseStats)
					{
						if(baseAccuracy != accuracy)
						{
							if(baseAccuracy < accuracy)
							{
								return "+" + Math.Round((double)accuracy, 2);
							}
							else
							{
								return "+" + Math.Round((double)accuracy, 2);
							}
						}
					}
					
					return "+" + Math.Round((double)accuracy, 2);
				}
				else
				{
					if(usesBaseStats)
					{
						if(baseAccuracy != accuracy)
						{
							if(baseAccuracy < accuracy)
							{
								return "-" + Mathf.Abs((float)Math.Round((double)accuracy, 2));
							}
							else
							{
								return "-" + Mathf.Abs((float)Math.Round((double)accuracy, 2));
							}
						}
					}
					
					return "-" + Mathf.Abs((float)Math.Round((double)accuracy, 2));
				}
			}
			case 1:
		    {
				// A negative weight means a lighter gun and is shown with "+": weight -2.5 prints
				// "+2.5".
				if(weight <= 0)
				{
					if(usesBaseStats)
					{
						if(baseWeight != weight)
						{
							if(baseWeight > weight)
							{
								return "+" + Mathf.Abs((float)Math.Round((double)weight, 2));
							}
							else
							{
								return "+" + Mathf.Abs((float)Math.Round((double)weight, 2));
							}
						}
					}
					
					return "+" + Mathf.Abs((float)Math.Round((double)weight, 2));
				}
				else
				{
					if(usesBaseStats)
					{
						if(baseWeight != weight)
						{
							if(baseWeight > weight)
							{
								return "-" + Mathf.Abs((float)Math.Round((double)weight, 2));
							}
							else
							{
								return "-" + Mathf.Abs((float)Math.Round((double)weight, 2));
							}
						}
					}
					
					return "-" + Mathf.Abs((float)Math.Round((double)weight, 2));
				}
			}
			case 2:
		    {
				if(noise >= 0)
				{
					if(usesBaseStats)
					{
						if(baseNoise != noise)
						{
							if(baseNoise < noise)
							{
								return string.Empty + Math.Round((double)(noise * 12.0f), 2);
							}
							else
							{
								return string.Empty + Math.Round((double)(noise * 12.0f), 2);
							}
						}
					}
					
					return string.Empty + Math.Round((double)(noise * 12.0f), 2);
				}
				else
				{
					if(usesBaseStats)
					{
						if(baseNoise != noise)
						{
							if(baseNoise < noise)
							{
								return "0";
							}
							else
							{
								return "0";
							}
						}
					}
					
					return "0";
				}
			}
			case 3:
		    {
				if(damage >= 0)
				{
					if(usesBaseStats)
					{
						if(baseDamage != damage)
						{
							if(baseDamage < damage)
							{
								return string.Empty + Math.Round((double)damage, 2);
							}
							else
							{
								return string.Empty + Math.Round((double)damage, 2);
							}
						}
					}
					
					return string.Empty + Math.Round((double)damage, 2);
				}
				else
				{
					return "0";
				}
			}
			case 4:
		    {
				if(fireDelay >= 0.01)
				{
					if(usesBaseStats)
					{
						if(baseFireDelay != fireDelay)
						{
							if(baseFireDelay < fireDelay)
							{
								return Math.Round((double)fireDelay, 2) + " " + LocStrings.strings["rateOfFireUnits"];
							}
							else
							{
								return Math.Round((double)fireDelay, 2) + " " + LocStrings.strings["rateOfFireUnits"];
							}
						}
					}
					
					return Math.Round((double)fireDelay, 2) + " " + LocStrings.strings["rateOfFireUnits"];
				}
				else
				{
					return ".01" + "  " + LocStrings.strings["rateOfFireUnits"];
				}
			}
			case 5:
		    {
				return range + " " + LocStrings.strings["rangeUnits"];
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
				// Accuracy -50..50 maps to 0..1; accuracy 20 gives 0.7.
				float retVal = ((float)accuracy + 50.0f) / 100.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				
				return retVal;
			}
			case 1:
		    {
				// Weight -100..200 maps to 0..1 and is inverted so lighter guns fill more: weight
				// 50 gives 0.5, and weight -40 gives 0.2, then 0.8.
				float retVal = (weight + 100.0f) / 300.0f;
				
				retVal = 1.0f - retVal;
				retVal = Mathf.Clamp(retVal, 0, 1);
				
				return retVal;
			}
			case 2:
		    {
				// Noise 0..3 fills the bar; noise 1.5 gives 0.5.
				float retVal = noise / 3.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return retVal;
			}
			case 3:
		    {
				// Damage 0..200 fills the bar; damage 50 gives 0.25.
				float retVal = damage/ 200.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return retVal;
			}
			case 4:
		    {
				// Inverted so a shorter delay fills more: fireDelay 0.5 gives 0.25, returned as
				// 0.75, and delays of 2 or more show an empty bar.
				float retVal = fireDelay / 2.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return 1 - retVal;
			}
			case 5:
		    {
				// Range is full at 60; the default of 50 gives about 0.83.
				float retVal = range/ 60.0f;
				
				retVal = Mathf.Clamp(retVal, 0, 1);
				return retVal;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Squad member numbers start at 1, so an aSoldier of 0 or less does nothing. The gun name and
	/// includedParts.gunIndex are written to that member's save. Then the base OnEquip runs its
	/// category handling with the default consumable slot; for any category other than its four, it
	/// only logs and returns without saving.
	/// </summary>
	public override void OnEquip(int aSoldier, int aConsumableSlot = 0)
	{
		if(aSoldier > 0)
		{
			int selectedSquadIndex = PlayerValues.CurrentlySelectedSquadIndex;
			MetroSaveDataSquaddie squaddie = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + selectedSquadIndex + "Squaddie" + aSoldier);
			squaddie.gun = gameObject.name; 
			squaddie.gunId = includedParts.gunIndex;
			squaddie.RefreshLinks();
			
			base.OnEquip(aSoldier);	
		}
	}
}

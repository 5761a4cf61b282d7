/*
 * Base component for one equipment item, holding its id, weight, gold and silver prices, holder
 * and type. Consumable, energy-drink and medpack fields sit on every piece whatever its type;
 * Gun.Initialize sets its own type to Gun.
 */
using UnityEngine;

public class EquipmentPiece : MonoBehaviour {
	public enum EquipmentType{
			Uniform,
			BodyArmor,
			Helmet,
			Gun,
			Stock,
			Barrel,
			Trigger,
			Grip,
			SightsOptics,
			UpperRail,
			RailSystem,
			Magazine,
			Muzzle,
			SideRail,
			Consumable,
			KitItem,
			HelmetAttachment,
			GasSystem
	}
	
	public enum ConsumableType {Grenade, EnergyDrink, Medpack, LargeMedpack, Sniper, Defibrillator}
	
	public string equipmentId;
	public float weight;
	public int goldPrice, silverPrice;
	public bool isStock = false;
	public Character holder;
	public EquipmentType equipmentType;
	public ConsumableType consumableType;
	public EnergyDrinkStatus.EnergyDrinkEffects energyDrinkEffects;
	public float medpackStrength = .25f;
	
}

using UnityEngine;

public class Grenade : EquipmentPiece {
	public enum GrenadeBehavior {Frag, Fragmentation = 0, Blast = 0, Flashbang}
	public GrenadeBehavior behavior;
	public int outerEffectRadius = 6, innerEffectRadius = 3;
	public int outerBaseDamage = 25;
}

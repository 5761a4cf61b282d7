/*
 * Equipment piece holding a frag or flashbang behavior, two effect radii and a base damage.
 */
using UnityEngine;

public class Grenade : EquipmentPiece {
	public enum GrenadeBehavior {Frag, Flashbang}
	public GrenadeBehavior behavior;
	public int outerEffectRadius = 6, innerEffectRadius = 3;
	public int outerBaseDamage = 25;
}

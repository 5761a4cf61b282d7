/*
 * Adds a health value and mesh GameObjects to EquipmentPiece for its subtypes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gear : EquipmentPiece {

	public int health;
	public List<GameObject> meshes;
}

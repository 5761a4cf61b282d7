/*
 * Gun part whose modifiers Gun adds to its base stats; each defaults to 1, so an unedited part
 * raises accuracy, noise, power and shot interval by one.
 */
using UnityEngine;

public class GunAttachment : EquipmentPiece {
	
	public Gun gunParent;
	public Transform leftHandGrip;
	public Transform muzzleFlashPos;
	public Vector3 localOffset = Vector3.zero;
	
	public Color[] colorOptions;
	public Color defaultColor;
	public string defaultSwatchIcon;
	
	public string fireSoundOverride;
	
	public int accuracyModifier = 1;
	public float noiseModifier = 1f;
	public float powerModifier = 1f;
	public float timeBetweenShotsModifier = 1f;
}

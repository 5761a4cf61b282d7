/*
 * Gear subtype that adds only a reference to a Helmet.
 */
using UnityEngine;

public class HelmetAttachment : Gear {
	public Helmet helmetParent;
}

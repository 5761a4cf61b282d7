/*
 * Gear subtype that declares no members of its own.
 */
using UnityEngine;

public class TorsoWear : Gear {
}

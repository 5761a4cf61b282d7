/*
 * Gear subtype declaring no members; HelmetAttachment.helmetParent refers to it.
 */
using UnityEngine;

public class Helmet : Gear {
}

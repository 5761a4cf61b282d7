/*
 * Turns a colour into the hex of its red, green and blue, ignoring alpha; e.g. 1.0 gives ff, and
 * 0.5 rounds to 128, giving 80.
 */
using UnityEngine;

[AddComponentMenu("MetroUI/Localized UILabel")]
public class LocalizedUILabel : MonoBehaviour
{
	/// "rrggbb", for <color=#rrggbb> tags
	public static string ColorToHex(Color aColor)
	{
		int r = Mathf.Clamp(Mathf.RoundToInt(aColor.r * 255f), 0, 255);
		int g = Mathf.Clamp(Mathf.RoundToInt(aColor.g * 255f), 0, 255);
		int b = Mathf.Clamp(Mathf.RoundToInt(aColor.b * 255f), 0, 255);
		return r.ToString("x2") + g.ToString("x2") + b.ToString("x2");
	}
}

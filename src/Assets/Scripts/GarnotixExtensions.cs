using UnityEngine;

public static class GarnotixExtensions
{
	// Opening rich text tags, closed by the caller with </color>
	public static string colOrange = "<color=#f26f21ff>";
	public static string colLime = "<color=#9ee01cff>";
}

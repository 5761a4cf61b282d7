// Stand-in for NGUI 2.x NGUITools: the colour encoding used in NGUI's [RRGGBB] text tags.
using UnityEngine;

public static class NGUITools
{
	public static string EncodeColor(Color c)
	{
		int r = Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
		int g = Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
		int b = Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}
}

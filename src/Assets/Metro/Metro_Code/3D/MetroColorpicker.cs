/*
 * Holds the workbench and part name while the swatch pop-up is open, and sends each picked colour
 * to that workbench. It also converts between Unity Color values and packed 0xRRGGBB ints.
 */
using UnityEngine;

/// Pop-up of colour swatches for one part of the gun on the workbench
[AddComponentMenu("MetroUI/Colorpicker")]
public class MetroColorpicker : MonoBehaviour
{
	public static MetroColorpicker Instance = null;
	
	public static bool IsActive
	{
		get { return Instance != null && Instance.gameObject.activeSelf; }
	}
	
	private MetroWorkbenchDetailsPanel workbench;
	private string part;
	
	void Awake()
	{
		// Awake stores the instance and hides the pop-up, so the static Show and Hide can reach
		// it.
		Instance = this;
		gameObject.SetActive(false);
	}
	
	public static void Show(MetroWorkbenchDetailsPanel aWorkbench, string aPart)
	{
		Instance.workbench = aWorkbench;
		Instance.part = aPart;
		Instance.gameObject.SetActive(true);
	}
	
	public static void Hide()
	{
		Instance.gameObject.SetActive(false);
	}
	
	public void PickColor(int aColor)
	{
		workbench.SetColor(part, aColor);
	}
	
	/// Colours are kept as 0xRRGGBB; 0 and below mean no colour
	public static Color IntToColor(int aColor)
	{
		// Example: 0xFF8000 gives (1, 0.502, 0), and alpha is always 1.
		return new Color(((aColor >> 16) & 0xFF) / 255f, ((aColor >> 8) & 0xFF) / 255f, (aColor & 0xFF) / 255f);
	}
	
	public static int ColorToInt(Color aColor)
	{
		// Each channel is scaled, rounded and clamped to 0–255, and alpha is dropped: (1, 0.5, 0)
		// packs to 0xFF8000.
		int r = Mathf.Clamp(Mathf.RoundToInt(aColor.r * 255f), 0, 255);
		int g = Mathf.Clamp(Mathf.RoundToInt(aColor.g * 255f), 0, 255);
		int b = Mathf.Clamp(Mathf.RoundToInt(aColor.b * 255f), 0, 255);
		return (r << 16) | (g << 8) | b;
	}
}

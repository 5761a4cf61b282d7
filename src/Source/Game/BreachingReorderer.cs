using UnityEngine;

// Keeps the order of the soldiers' portraits in the sidebar (slot 3 at the top, slot 0 at the bottom) and moves the
// portraits into breaching order once the soldiers are stacked at their doors
public class BreachingReorderer : MonoBehaviour
{
	// True while the portraits slide to their new places; the overlay ignores its buttons meanwhile
	public static bool resolving = false;

	// soldier index -> slot
	public int[] portraitLocations = new int[0];
	// slot -> soldier index
	public int[] reversePortraitLocations = new int[0];

	public float resolveTime = 0.3f;

	private float resolveTimeLeft;
	private float[] startYs;

	public void Init()
	{
		portraitLocations = new int[4];
		reversePortraitLocations = new int[4];
		for (int i = 0; i < 4; ++i)
		{
			portraitLocations[i] = i;
			reversePortraitLocations[i] = i;
		}
	}

	// breachOrder[k] = the soldier who comes k-th: he gets the k-th place from the top
	public void Reorder(int[] breachOrder)
	{
		if (portraitLocations.Length < 4)
		{
			Init();
		}
		for (int k = 0; k < 4; ++k)
		{
			reversePortraitLocations[3 - k] = breachOrder[k];
			portraitLocations[breachOrder[k]] = 3 - k;
		}

		Transform[] boxes = NGUI_TacOverlay.tacOverlay.soldierBoxes;
		startYs = new float[boxes.Length];
		for (int i = 0; i < boxes.Length; ++i)
		{
			startYs[i] = boxes[i].localPosition.y;
		}
		resolveTimeLeft = resolveTime;
		resolving = true;
	}

	void Update()
	{
		if (!resolving)
		{
			return;
		}
		resolveTimeLeft -= GarnotixTimer.deltaTime;
		if (resolveTimeLeft <= 0f)
		{
			resolving = false;
			NGUI_TacOverlay.tacOverlay.repositionSoldierBoxes();
			return;
		}

		float t = 1f - resolveTimeLeft / resolveTime;
		Transform[] boxes = NGUI_TacOverlay.tacOverlay.soldierBoxes;
		for (int i = 0; i < boxes.Length; ++i)
		{
			float targetY = 250 - ((3 - portraitLocations[i]) * 176.6f);
			boxes[i].localPosition = new Vector3(boxes[i].localPosition.x, Mathf.Lerp(startYs[i], targetY, t), boxes[i].localPosition.z);
		}
	}
}

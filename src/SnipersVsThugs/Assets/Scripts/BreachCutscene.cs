using UnityEngine;

// The first turn's breach at one insertion point: the camera watches the stacked squad from outside the door, then hands
// over to the turn's playback (GameManager.endIntroCutscene), which shows the breach effects. The other doors' cutscenes
// end with it.
public class BreachCutscene : MonoBehaviour
{
	public DoorEntryManager.EntryType entryType = DoorEntryManager.EntryType.Regular;
	// where the breaching charge (or shotgun blast) goes off
	public Transform breachChargePoint;
	public float cutsceneTime = 3f;

	[System.NonSerialized]
	public bool initialized = false;
	[System.NonSerialized]
	public GameManager.InsertionPoint insertionPoint;

	private PlayerCharacter breacher;
	private bool playing = false;
	private float timeLeft;

	public void Initialize(PlayerCharacter _breacher, GameManager.InsertionPoint ip)
	{
		initialized = true;
		insertionPoint = ip;
		breacher = _breacher;
		// The camera watches from this insertion point's outside door view until the time runs
		// out.
		GameManager.m.gameCamera.ToggleOutsideDoor(ip.cameraPoint, true);
		timeLeft = cutsceneTime;
		playing = true;
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		// After cutsceneTime (3 by default) of GarnotixTimer time, the camera is handed back and
		// the intro ends, once.
		timeLeft -= GarnotixTimer.deltaTime;
		if (timeLeft > 0f)
		{
			return;
		}
		playing = false;
		GameManager.m.gameCamera.ToggleOutsideDoor(null, false);
		GameManager.m.endIntroCutscene();
	}

	/// <summary>
	/// Marks this door as handled without playing it, so it never calls endIntroCutscene.
	/// </summary>
	public void OtherCutsceneEnded()
	{
		initialized = true;
		playing = false;
	}
}

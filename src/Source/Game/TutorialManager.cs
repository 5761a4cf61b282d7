using UnityEngine;

// Drives the scripted tutorial mission: after a look at the camera controls, each turn it flashes the portrait of the
// soldier to command next (NGUI_TacOverlay.TutorialPortraitPressed starts his path to the goal arrow), then flashes
// the breach button once all four have their paths. Exists only in the tutorial scene (i is null elsewhere).
public class TutorialManager : MonoBehaviour
{
	public enum TutorialState
	{
		LearningCamera,
		ChoosingPaths,
		WaitingToBreach,
		InAction
	}

	public static TutorialManager i;

	public TutorialState state = TutorialState.LearningCamera;
	// the insertion point the squad is stacked at
	public int insertionPoint;
	public float cameraLessonTime = 5f;
	public GameObject textHolder;
	public TextMesh tutorialText;

	[System.NonSerialized]
	public int currentSoldierMan = -1;
	[System.NonSerialized]
	public int tutorialTurn = 1;
	[System.NonSerialized]
	public bool firstTutorialStart;

	private float stateTime;

	void Awake()
	{
		i = this;
		firstTutorialStart = PlayerPrefs.GetInt("TutorialStarted", 0) == 0;
		PlayerPrefs.SetInt("TutorialStarted", 1);
	}

	void Update()
	{
		NGUI_TacOverlay overlay = NGUI_TacOverlay.tacOverlay;
		if (state == TutorialState.LearningCamera)
		{
			stateTime += GarnotixTimer.deltaTime;
			if (stateTime >= cameraLessonTime)
			{
				FlashSoldier(0);
			}
		}
		else if (state == TutorialState.ChoosingPaths)
		{
			// the soldier's portrait was pressed and his path has reached the goal
			if (overlay.currentlyFlashingSoldierMug == -1 && GameManager.m.currentTactic != null && GameManager.m.currentTactic.choice.legalToConfirm())
			{
				if (overlay.verticalFinger != null)
				{
					Destroy(overlay.verticalFinger.gameObject);
					overlay.verticalFinger = null;
				}
				if (currentSoldierMan < 3)
				{
					FlashSoldier(currentSoldierMan + 1);
				}
				else
				{
					state = TutorialState.WaitingToBreach;
					overlay.currentlyFlashingSoldierMug = 5;
					overlay.funFinger.SetActive(true);
				}
			}
		}
	}

	void FlashSoldier(int soldier)
	{
		state = TutorialState.ChoosingPaths;
		currentSoldierMan = soldier;
		NGUI_TacOverlay.tacOverlay.currentlyFlashingSoldierMug = soldier;
		NGUI_TacOverlay.tacOverlay.funFinger.SetActive(true);
	}

	// Called by GameManager when a turn has been played out and the mission goes on
	public void NextTurn()
	{
		tutorialTurn++;
		FlashSoldier(0);
	}

	public void SetText(string key)
	{
		tutorialText.text = LocStrings.strings[key];
		textHolder.SetActive(true);
	}

	public void DisableText()
	{
		textHolder.SetActive(false);
	}

	// m:ss, for the analytics events
	public static string timeString(float seconds)
	{
		int totalSeconds = Mathf.FloorToInt(seconds);
		return (totalSeconds / 60) + ":" + (totalSeconds % 60).ToString("00");
	}
}

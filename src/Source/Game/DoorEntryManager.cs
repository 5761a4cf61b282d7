/*
 * AfterUav sets every soldier to unassigned, sets every door to regular entry and stores the owned
 * lockpick count. ButtonPressed then edits doorAssignments and the doors' entry types, but only
 * while the game is selecting doors. AssignSpawnPoints places the soldiers at the end. currentDoor
 * is -1 while no door is shown, and then only Door buttons act. AfterUav must run before any
 * button press, because it creates doorAssignments.
 */
using UnityEngine;

// The door selection before the breach: which soldier goes through which insertion point, and how each door is entered.
// Soldiers are assigned from the sidebar portraits (NGUI_TacOverlay) or from this screen, shown outside a door when its
// icon is tapped. Its buttons send ButtonPressed here: "Door,k", "Portrait,N", "EntryRegular", "EntryPick",
// "EntryShotgun", "AltBreachButton".
public class DoorEntryManager : MonoBehaviour
{
	public enum EntryType
	{
		Regular,
		Pick,
		Shotgun
	}

	[System.NonSerialized]
	public int startFrame;
	// insertion point index per soldier, -1 = not assigned
	[System.NonSerialized]
	public int[] doorAssignments;

	public GameObject doorPanel;
	public TextMesh doorNameText;
	public TextMesh entryTypeText;
	public UISprite altBreachBg;
	public TextMesh altBreachText;
	[System.NonSerialized]
	public UITexture[] portraits;
	public GameObject[] pieceOfShitXThings;
	public BreachingReorderer reorderer;

	[System.NonSerialized]
	public int currentDoor = -1;

	private int lockpicksOwned;

	public void AfterUav()
	{
		doorAssignments = new int[4];
		for (int i = 0; i < doorAssignments.Length; ++i)
		{
			doorAssignments[i] = -1;
		}

		lockpicksOwned = MetroData.Instance.CreateInventoryObject().HasItem("conLockpick");

		foreach (GameManager.InsertionPoint ip in GameManager.m.levelManager.insertionPoints)
		{
			ip.breachCutscene.entryType = EntryType.Regular;
			ip.doorIconDrawPoint.gameObject.SetActive(true);
		}
		Hide();
	}

	public void ButtonPressed(string buttonId)
	{
		if (Time.frameCount <= startFrame || GameManager.m.state != GameManager.GameState.SelectingDoors)
		{
			return;
		}

		if (buttonId.StartsWith("Door,"))
		{
			NGUI_TacOverlay.tacOverlay.playButtonSound();
			// An id of "Door,2" shows the third insertion point.
			ShowDoor(int.Parse(buttonId.Split(',')[1]));
		}
		else if (currentDoor == -1)
		{
			return;
		}
		else if (buttonId.StartsWith("Portrait,"))
		{
			NGUI_TacOverlay.tacOverlay.playButtonSound();
			int soldier = int.Parse(buttonId.Split(',')[1]);
			// Pressing a soldier already at this door unassigns him; otherwise he moves here from
			// whatever door he had, since each soldier holds one door index.
			if (doorAssignments[soldier] == currentDoor)
			{
				doorAssignments[soldier] = -1;
			}
			else
			{
				doorAssignments[soldier] = currentDoor;
			}
			NGUI_TacOverlay.tacOverlay.updateDoorLetters();
			RefreshDoorPanel();
		}
		else if (buttonId == "EntryRegular")
		{
			SetEntryType(EntryType.Regular);
		}
		else if (buttonId == "EntryPick")
		{
			SetEntryType(EntryType.Pick);
		}
		else if (buttonId == "EntryShotgun")
		{
			SetEntryType(EntryType.Shotgun);
		}
		else if (buttonId == "AltBreachButton")
		{
			// Once every soldier is assigned, this goes through the overlay's BreachButton
			// handling and turns back on the overlay camera that ShowDoor turned off.
			if (GameManager.m.allSoldiersAssigned())
			{
				GameManager.m.overlayCam.enabled = true;
				NGUI_TacOverlay.tacOverlay.ButtonPressed("BreachButton");
			}
		}
	}

	// Looks at a door from outside, to assign soldiers to it and choose how it is entered
	public void ShowDoor(int door)
	{
		currentDoor = door;
		GameManager.InsertionPoint ip = GameManager.m.levelManager.insertionPoints[door];
		GameManager.m.overlayCam.enabled = false;
		NGUI_TacOverlay.tacOverlay.cameraButton.SetActive(false);
		GameManager.m.gameCamera.ToggleOutsideDoor(ip.cameraPoint, true);
		NGUI_TacOverlay.tacOverlay.quitButtonText.text = "BACK";
		doorPanel.SetActive(true);
		RefreshDoorPanel();
	}

	public void Hide()
	{
		currentDoor = -1;
		doorPanel.SetActive(false);
	}

	public bool IsEntryTypeAllowed(GameManager.InsertionPoint ip, EntryType type)
	{
		if (type == EntryType.Regular)
		{
			return true;
		}
		// A door that is missing or starts open allows only regular entry.
		if (ip.noDoor || ip.startsOpen)
		{
			return false;
		}
		if (type == EntryType.Shotgun)
		{
			return ip.allowShotgunBreach;
		}

		// Counts Pick only at the other doors, so choosing Pick again here does not count against
		// itself; e.g. with 2 picks owned and Pick set at 2 other doors, a third Pick is refused.
		int picksChosen = 0;
		foreach (GameManager.InsertionPoint other in GameManager.m.levelManager.insertionPoints)
		{
			if (other != ip && other.breachCutscene.entryType == EntryType.Pick)
			{
				picksChosen++;
			}
		}
		return ip.allowLockpickBreach && picksChosen < lockpicksOwned;
	}

	void SetEntryType(EntryType type)
	{
		GameManager.InsertionPoint ip = GameManager.m.levelManager.insertionPoints[currentDoor];
		if (!IsEntryTypeAllowed(ip, type))
		{
			return;
		}
		NGUI_TacOverlay.tacOverlay.playButtonSound();
		ip.breachCutscene.entryType = type;
		RefreshDoorPanel();
	}

	void RefreshDoorPanel()
	{
		GameManager.InsertionPoint ip = GameManager.m.levelManager.insertionPoints[currentDoor];
		// Doors are lettered from 65, 'A': door 0 is A and door 2 is C.
		doorNameText.text = ((char)(65 + currentDoor)).ToString();
		entryTypeText.text = ip.breachCutscene.entryType.ToString().ToUpper();
		for (int i = 0; i < 4; ++i)
		{
			bool here = doorAssignments[i] == currentDoor;
			// Soldiers not at this door show the X, and their portraits, if set, are greyed.
			pieceOfShitXThings[i].SetActive(!here);
			if (portraits != null)
			{
				portraits[i].color = here ? Color.white : Color.grey;
			}
		}
	}

	// Stacks every soldier at the door he is assigned to (the first to arrive takes the door's first spawn point and
	// breaches) and returns the door with the most soldiers, whose breach is shown
	public int AssignSpawnPoints()
	{
		GameManager.InsertionPoint[] insertionPoints = GameManager.m.levelManager.insertionPoints;
		int[] assigned = new int[insertionPoints.Length];
		int[] breachOrder = new int[4];
		int ordered = 0;

		// Doors go in index order and soldiers in index order within each door; e.g. soldiers 1
		// and 3 at door 0 and soldiers 0 and 2 at door 1 give a breachOrder of 1, 3, 0, 2.
		for (int door = 0; door < insertionPoints.Length; ++door)
		{
			GameManager.InsertionPoint ip = insertionPoints[door];
			for (int i = 0; i < 4; ++i)
			{
				if (doorAssignments[i] != door)
				{
					continue;
				}
				PlayerCharacter pc = GameManager.m.playerCharacters[i];
				// assigned[door] is the number already stacked, so it serves as both the spawn
				// point index and the place in the stack; the animator gets it one-based.
				ip.spawnPoints[assigned[door]].PlaceInWorld(pc, null, true);
				pc.loadMyGear();
				pc.placeInStack = assigned[door];
				pc.insertionPoint = ip;
				pc.mecanimAnimator.SetInteger("breachMan", assigned[door] + 1);

				pc.setupGridCoordinates();
				pc.recalculateVisibleCells();

				pc.entryDoor = GridManager.gridManager.grids[0][Mathf.RoundToInt(ip.doorCell.x), Mathf.RoundToInt(ip.doorCell.y)];
				if (ip.startsOpen)
				{
					pc.entryDoor.openDoor(false, 0f, pc);
				}

				assigned[door]++;
				breachOrder[ordered] = i;
				ordered++;
			}
		}

		reorderer.Reorder(breachOrder);

		GameManager.m.gameCamera.ToggleOutsideDoor(null, false);
		Hide();

		AudioController.Play(GameManager.m.playerCharacters[0].voiceType + "Stackup", 0.7f, 0.5f);

		int maxB = 0;
		int maxIndex = 0;
		// The strict comparison keeps the lowest index on a tie; e.g. counts 2 and 2 return door
		// 0.
		for (int i = 0; i < assigned.Length; ++i)
		{
			if (assigned[i] > maxB)
			{
				maxIndex = i;
				maxB = assigned[i];
			}
		}
		return maxIndex;
	}
}

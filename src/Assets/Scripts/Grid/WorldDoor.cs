using UnityEngine;
using System.Collections.Generic;

// The door you see on a door cell. It swings open one way or the other (the secondary way), shuts, or is gone once
// broken. Changes made during the simulated round are recorded and shown when the playback reaches them; a state
// queued for the next round is applied at its start by the GameManager.
public class WorldDoor : MonoBehaviour
{
	public static List<WorldDoor> worldDoors;
	
	//grid coordinates of the door cell
	public Vector2 doorCellVec;
	public float openAngle = 90f;
	public float swingSpeed = 360f;
	public GameObject highlighter;
	
	[System.NonSerialized]
	public GridCell myGridCell;
	public GridCell.doorState myDoorState = GridCell.doorState.Closed;
	public bool secondary = false;
	
	[System.NonSerialized]
	public bool stateQueued = false;
	[System.NonSerialized]
	public GridCell.doorState queuedState;
	[System.NonSerialized]
	public bool queuedIsSecondary;
	
	[System.NonSerialized]
	public OverlayElement wedgeIcon;
	
	private float closedAngle;
	private float angleToSwingTo;
	private Renderer[] myRenderers;
	
	void Awake()
	{
		if (worldDoors == null)
		{
			worldDoors = new List<WorldDoor>();
		}
		worldDoors.Add(this);
		
		closedAngle = transform.localEulerAngles.y;
		angleToSwingTo = closedAngle;
		myRenderers = GetComponentsInChildren<Renderer>();
	}
	
	void Start()
	{
		myGridCell = GridManager.gridManager.getCell(doorCellVec);
		myGridCell.worldDoor = this;
		myDoorState = myGridCell.myDoorState;
		SetStateVisual(myDoorState, secondary);
	}
	
	void Update()
	{
		Vector3 angles = transform.localEulerAngles;
		if (!Mathf.Approximately(angles.y, angleToSwingTo))
		{
			angles.y = Mathf.MoveTowardsAngle(angles.y, angleToSwingTo, swingSpeed * Time.deltaTime);
			transform.localEulerAngles = angles;
		}
	}
	
	public static void ToggleHighlighters(bool enable)
	{
		foreach (WorldDoor door in worldDoors)
		{
			if (door.highlighter != null)
			{
				door.highlighter.SetActive(enable && door.myGridCell.isDoorClosed());
			}
		}
	}
	
	public void SetState(GridCell.doorState state, bool isSecondary)
	{
		myDoorState = state;
		secondary = isSecondary;
		
		if (GameManager.m.state == GameManager.GameState.PreCalculating)
		{
			GameManager.m.gameRecording.AddEvent(new RecEventDoorState(this, state, isSecondary));
		}
		else
		{
			swingTo(state, isSecondary);
		}
	}
	
	//puts the door straight into the state, without swinging
	public void SetStateVisual(GridCell.doorState state, bool isSecondary)
	{
		swingTo(state, isSecondary);
		Vector3 angles = transform.localEulerAngles;
		angles.y = angleToSwingTo;
		transform.localEulerAngles = angles;
	}
	
	void swingTo(GridCell.doorState state, bool isSecondary)
	{
		foreach (Renderer render in myRenderers)
		{
			if (render)
			{
				render.enabled = state != GridCell.doorState.Broken;
			}
		}
		
		angleToSwingTo = closedAngle;
		if (state == GridCell.doorState.Open)
		{
			angleToSwingTo += isSecondary ? -openAngle : openAngle;
		}
	}
	
	class RecEventDoorState : RecEvent
	{
		private WorldDoor door;
		private GridCell.doorState state;
		private bool isSecondary;
		
		public RecEventDoorState(WorldDoor _door, GridCell.doorState _state, bool _isSecondary)
		{
			startFrame = GameManager.m.currentRecordingFrame;
			door = _door;
			state = _state;
			isSecondary = _isSecondary;
		}
		
		public override void execute()
		{
			door.swingTo(state, isSecondary);
		}
	}
}

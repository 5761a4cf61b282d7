/*
 * Spawns a player character from a squad prefab picked by the selected squad index, then places
 * and orients it at this spawn point on the grid, and can show or hide a marker object. Spawn
 * leaves the new character at a fixed distant position; PlaceInWorld is what moves it to the
 * rounded spawn position plus an offset, sets its grid coordinates and facing, and records it in
 * spawnedCharacter. The selected-gizmo callback draws the offset cell and copies the point's y
 * rotation into initialOrientation.
 */
using UnityEngine;

public class PlayerSpawnPoint : CharacterSpawnPoint {
	public GameObject visual;
	public Vector3 initPositionOffset = Vector3.zero;
	[System.NonSerialized]
	public Character spawnedCharacter;
	public override Character Spawn(){
		PlayerCharacter pc;
		// Indices 1 to 4 pick specific prefabs; any other value, including 0 or a negative one,
		// falls back to sasPrefab.
		if(PlayerValues.CurrentlySelectedSquadIndex == 1){
			pc = GameManager.m.sealPrefab;
		}else if(PlayerValues.CurrentlySelectedSquadIndex == 2){
			pc = GameManager.m.sfPrefab;
		}else if(PlayerValues.CurrentlySelectedSquadIndex == 3){
			pc = GameManager.m.rangersPrefab;
		}else if(PlayerValues.CurrentlySelectedSquadIndex == 4){
			pc = GameManager.m.jtf2Prefab;
		}else{
			pc = GameManager.m.sasPrefab;
		}
		// x and z are rounded to the nearest whole unit and y is fixed at -0.5, so a point at
		// (3.6, 0, -1.2) spawns at (4, -0.5, -1).
		PlayerCharacter spawnedGuy = Instantiate(pc, new Vector3(Mathf.RoundToInt(transform.position.x),-0.5f,Mathf.RoundToInt(transform.position.z)),Quaternion.identity) as PlayerCharacter;
		// This replaces the rounded position straight away, with a random z.
		spawnedGuy.transform.position = new Vector3(50393,29282,Random.Range(238,488732));
		return spawnedGuy;
	}
	
	/// <summary>
	/// When orientPoint is given, its offset and orientation are used, but the base position still
	/// comes from this spawn point.
	/// </summary>
	public void PlaceInWorld(PlayerCharacter pc, PlayerSpawnPoint orientPoint = null, bool setupGridCoords = true ){
		if (orientPoint == null) {
			pc.transform.position = new Vector3(Mathf.RoundToInt (transform.position.x)+initPositionOffset.x,-0.5f,Mathf.RoundToInt(transform.position.z)+initPositionOffset.z);
			// virtuaMan is moved to the character only when grid coordinates are set up.
			if (setupGridCoords) {
				pc.setupGridCoordinates ();
				pc.virtuaMan.position = pc.transform.position;
			}
			pc.transform.eulerAngles = new Vector3(0,initialOrientation,0);
			// Direction of view is read back from the applied rotation, so the current and desired
			// directions start equal.
			pc.directionOfView = pc.transform.eulerAngles.y;
			pc.desiredDirectionOfView = pc.directionOfView;
		} else {
			pc.transform.position = new Vector3(Mathf.RoundToInt (transform.position.x)+orientPoint.initPositionOffset.x,-0.5f,Mathf.RoundToInt(transform.position.z)+orientPoint.initPositionOffset.z);
			if (setupGridCoords) {
				pc.setupGridCoordinates ();
				pc.virtuaMan.position = pc.transform.position;
			}
			pc.transform.eulerAngles = new Vector3(0,orientPoint.initialOrientation,0);
			pc.directionOfView = pc.transform.eulerAngles.y;
			pc.desiredDirectionOfView = pc.directionOfView;
		}
		spawnedCharacter = pc;
	}
	
	/// <summary>
	/// Creates the marker at this point's world position if there is none, otherwise destroys it at
	/// once.
	/// </summary>
	public void toggleVisual(){
		if (visual == null) {
			visual = Instantiate (Resources.Load("PlayerSpawnVisual")) as GameObject;
			visual.transform.parent = transform;
			visual.transform.localEulerAngles = Vector3.zero;
			visual.transform.position = transform.position;
		} else {
			DestroyImmediate(visual);
		}
	}

	public void turnOnVisual() {
		if (visual == null) {
			visual = Instantiate (Resources.Load("PlayerSpawnVisual")) as GameObject;
			visual.transform.parent = transform;
			visual.transform.localEulerAngles = Vector3.zero;
			visual.transform.localPosition = Vector3.zero;
		}
	}

	public void turnOffVisual() {
		if (visual != null) {
			DestroyImmediate(visual);
		}
	}
	
	void OnDrawGizmosSelected(){
		base.OnDrawGizmosSelected();
		// Keeps initialOrientation in step with the local y rotation whenever the point is
		// selected in the editor.
		initialOrientation = transform.localEulerAngles.y;
		// Draws a one-unit square outline around the offset cell at height -0.5, using the
		// unrounded position.
		if (initPositionOffset != Vector3.zero) {
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(new Vector3(transform.position.x-0.5f+initPositionOffset.x,-0.5f,transform.position.z-0.5f+initPositionOffset.z),new Vector3(transform.position.x+0.5f+initPositionOffset.x,-0.5f,transform.position.z-0.5f+initPositionOffset.z));
			Gizmos.DrawLine(new Vector3(transform.position.x-0.5f+initPositionOffset.x,-0.5f,transform.position.z-0.5f+initPositionOffset.z),new Vector3(transform.position.x-0.5f+initPositionOffset.x,-0.5f,transform.position.z+0.5f+initPositionOffset.z));
			Gizmos.DrawLine(new Vector3(transform.position.x+0.5f+initPositionOffset.x,-0.5f,transform.position.z-0.5f+initPositionOffset.z),new Vector3(transform.position.x+0.5f+initPositionOffset.x,-0.5f,transform.position.z+0.5f+initPositionOffset.z));
			Gizmos.DrawLine(new Vector3(transform.position.x-0.5f+initPositionOffset.x,-0.5f,transform.position.z+0.5f+initPositionOffset.z),new Vector3(transform.position.x+0.5f+initPositionOffset.x,-0.5f,transform.position.z+0.5f+initPositionOffset.z));
		}
	}
}

/*
 * Marks a patrol waypoint that is snapped to the grid and holds a facing direction in degrees.
 * While selected in the editor, it moves itself onto whole-unit x and z at height -0.5, stores its
 * yaw in the 0–360 range and draws a facing ray and a one-unit square. The visual methods add or
 * remove a marker prefab raised half a unit above the point, and cell() resolves the nearest grid
 * cell.
 */
using UnityEngine;

public class PatrolPoint : MonoBehaviour 
{
	/// <summary>
	/// Yaw in degrees, kept in [0, 360) by OnDrawGizmosSelected.
	/// </summary>
	public float directionToFace;

	public GameObject visual;

	public void toggleVisual()
	{
		if(visual == null)
		{
			visual = GameObject.Instantiate(Resources.Load("PatrolPointVisual")) as GameObject;
			visual.transform.parent = this.transform;
			visual.transform.localEulerAngles = Vector3.zero;
			visual.transform.position = this.transform.position + new Vector3(0,0.5f,0);
		}
		else
		{
			GameObject.DestroyImmediate(visual);
		}
	}
	
	public void turnOnVisual()
	{
		if(visual == null)
		{
			visual = GameObject.Instantiate(Resources.Load("PatrolPointVisual")) as GameObject;
			visual.transform.parent = this.transform;
			visual.transform.localEulerAngles = Vector3.zero;
			visual.transform.position = this.transform.position + new Vector3(0,0.5f,0);
		}
	}
	
	public void turnOffVisual()
	{
		if(visual != null)
		{
			GameObject.DestroyImmediate(visual);
		}
	}	
	
	/// <summary>
	/// Changes the transform itself each time it draws, so a selected point snaps onto the grid.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		directionToFace = transform.eulerAngles.y;
		// Wraps the angle into [0, 360), e.g. 370 becomes 10 and -90 becomes 270.
		while(directionToFace>=360)
			directionToFace-=360;
		while(directionToFace < 0)
			directionToFace += 360;
		transform.position = new Vector3((Mathf.RoundToInt(transform.position.x)), -0.5f, Mathf.RoundToInt(transform.position.z));
		GridManager gm = GameObject.FindObjectOfType(typeof(GridManager)) as GridManager;
		Gizmos.color = Color.blue;
		float radianDirection = directionToFace * Mathf.Deg2Rad;
		// Sin for x and cos for z make 0° point along +z and 90° along +x.
		Vector3 dir = new Vector3(Mathf.Sin(radianDirection),0,Mathf.Cos(radianDirection));
		dir.Normalize();
		Gizmos.DrawRay(new Vector3(transform.position.x,1,transform.position.z), dir );
		// Outlines the one-by-one cell centered on the point at floor height.
		Gizmos.DrawLine(new Vector3(transform.position.x - 0.5f, -0.5f, transform.position.z - 0.5f), new Vector3(transform.position.x + 0.5f, -0.5f, transform.position.z - 0.5f));
		Gizmos.DrawLine(new Vector3(transform.position.x - 0.5f, -0.5f, transform.position.z - 0.5f), new Vector3(transform.position.x - 0.5f, -0.5f, transform.position.z + 0.5f));
		Gizmos.DrawLine(new Vector3(transform.position.x + 0.5f, -0.5f, transform.position.z - 0.5f), new Vector3(transform.position.x + 0.5f, -0.5f, transform.position.z + 0.5f));
		Gizmos.DrawLine(new Vector3(transform.position.x - 0.5f, -0.5f, transform.position.z + 0.5f), new Vector3(transform.position.x + 0.5f, -0.5f, transform.position.z + 0.5f));
	}
	
	/// <summary>
	/// Looks the cell up through the static GridManager.gridManager instance, not the local search
	/// in OnDrawGizmosSelected.
	/// </summary>
	public GridCell cell()
	{
		return GridManager.gridManager.closestCell(transform.position);
	}
}

/*
 * Marks the cell where a character enters and the way it faces; the base Spawn creates nothing and
 * returns null.
 */
using UnityEngine;

// Where a character enters the level: the cell under the point, facing initialOrientation degrees.
public class CharacterSpawnPoint : MonoBehaviour
{
	public float initialOrientation;
	
	public virtual Character Spawn()
	{
		return null;
	}
	
	public void OnDrawGizmosSelected()
	{
		// The point snaps to the nearest whole x and z: (3.4, 0, 7.6) gives centre (3, -0.5, 8),
		// which is outlined as a one-unit square.
		Vector3 cellCenter = new Vector3(Mathf.RoundToInt(transform.position.x), -0.5f, Mathf.RoundToInt(transform.position.z));
		Gizmos.color = Color.green;
		Gizmos.DrawLine(cellCenter + new Vector3(-0.5f, 0, -0.5f), cellCenter + new Vector3(0.5f, 0, -0.5f));
		Gizmos.DrawLine(cellCenter + new Vector3(0.5f, 0, -0.5f), cellCenter + new Vector3(0.5f, 0, 0.5f));
		Gizmos.DrawLine(cellCenter + new Vector3(0.5f, 0, 0.5f), cellCenter + new Vector3(-0.5f, 0, 0.5f));
		Gizmos.DrawLine(cellCenter + new Vector3(-0.5f, 0, 0.5f), cellCenter + new Vector3(-0.5f, 0, -0.5f));
		// Draws a one-unit line along the facing; 0 points to +z and 90 points to +x.
		Gizmos.DrawLine(cellCenter, cellCenter + Quaternion.Euler(0, initialOrientation, 0) * Vector3.forward);
	}
}

/*
 * Plays the level intro by moving a separate camera through the nodes in order, one segment per
 * timePerNode seconds of GarnotixTimer time, with the game camera switched off until the hand-off.
 * Start reads nodes[0], so at least one node is needed.
 */
using UnityEngine;

// The level's intro: its own camera flies through the nodes, then GameCamera blends it into the game view (TweenFlybyCam)
public class LevelFlyby : MonoBehaviour
{
	public Camera cam;
	public Transform[] nodes;
	public float timePerNode = 1.5f;

	private float progress = 0f;
	private bool flying = false;

	void Start()
	{
		cam.enabled = true;
		GameManager.m.gameCamera.camera.enabled = false;
		cam.transform.position = nodes[0].position;
		cam.transform.rotation = nodes[0].rotation;
		flying = true;
	}

	void Update()
	{
		if (!flying)
		{
			return;
		}
		progress += GarnotixTimer.deltaTime / timePerNode;
		int last = nodes.Length - 1;
		// With 4 nodes, last is 3, so the flight ends after 3 segments (4.5 seconds at the
		// default). The camera snaps exactly onto the final node before the hand-off.
		if (progress >= last)
		{
			flying = false;
			cam.transform.position = nodes[last].position;
			cam.transform.rotation = nodes[last].rotation;
			GameManager.m.gameCamera.TweenFlybyCam();
			return;
		}
		int node = Mathf.FloorToInt(progress);
		float t = progress - node;
		cam.transform.position = Vector3.Lerp(nodes[node].position, nodes[node + 1].position, t);
		cam.transform.rotation = Quaternion.Lerp(nodes[node].rotation, nodes[node + 1].rotation, t);
	}
}

using UnityEngine;

/// <summary>
/// Pushes its rigidbody once along negative x at start.
/// </summary>
public class Junk : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		rigidbody.AddForce(new Vector3(-1000, 0, 0));
	}

	// Update is called once per frame
	void Update()
	{

	}
}

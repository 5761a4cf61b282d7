/*
 * Deactivates its GameObject in Start whenever hideAndroid is true, on any platform.
 */
using UnityEngine;

public class MetroHideOnAndroid : MonoBehaviour
{

	public bool hideIOS				= false;
	public bool hideAndroid			= true;
	
	// Use this for initialization
	void Start ()
	{
		if (hideAndroid) {
			gameObject.SetActive(false);
		}
	}
}

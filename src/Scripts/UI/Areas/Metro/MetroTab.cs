using UnityEngine;
using System.Collections.Generic;

public class MetroTab
{
	public static string lastPanel = string.Empty;	// the panel the menu opens on when it is loaded again
	
	public GameObject tab;
	public List<Transform> panels = new List<Transform>();	// the tab's panels from left to right
}

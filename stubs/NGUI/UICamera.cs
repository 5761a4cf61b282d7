// Stand-in for NGUI 2.x UICamera: holds the object under the pointer, which stays null here (the start sends OnClick itself).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
}

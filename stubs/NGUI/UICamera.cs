// Stand-in for NGUI 2.x UICamera: holds the object under the pointer; the start sets `hoveredObject` when it simulates a hover and sends OnClick itself.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
}

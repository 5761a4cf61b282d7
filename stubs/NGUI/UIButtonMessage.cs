// Stand-in for NGUI 2.x UIButtonMessage: a button wired to a method; on a click it sends `functionName` to `target`
// (its own object when none is set).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	/// <summary>
	/// Only a click sends the message here; NGUI's UIButtonMessage can be set to fire on press,
	/// release, hover or double-click instead.
	/// </summary>
	void OnClick()
	{
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

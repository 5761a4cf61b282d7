using UnityEngine;

// Tells the target which button was pressed, by the button's name: ButtonPressed("LeftArrow") and so on.
public class NGUI_GenericButton : MonoBehaviour
{
	public GameObject target;
	
	void OnClick()
	{
		target.SendMessage("ButtonPressed", gameObject.name);
	}
}

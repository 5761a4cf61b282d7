using UnityEngine;

// A button of the tactical overlay: NGUI's OnClick/OnHover on its collider become ButtonPressed/OnMouseOver/OnMouseOut
// with this button's id, sent to the overlay (or to another receiver, e.g. the door entry screen)
public class NGUI_TacOverlayButton : MonoBehaviour
{
	public string buttonId;
	public GameObject target;
	public UISprite background;
	public Color normalColor = Color.white;
	public Color orangeColor = new Color(0.984375f, 0.6796875f, 0.03515625f);
	public Color disabledColor = new Color(0.2734375f, 0.2734375f, 0.2734375f);

	private bool mDisabled = false;
	private bool greyedOut = false;

	public bool disabled
	{
		get
		{
			return mDisabled;
		}
		set
		{
			mDisabled = value;
			if (!value && greyedOut)
			{
				greyedOut = false;
				background.color = normalColor;
			}
		}
	}

	public void disable()
	{
		mDisabled = true;
		greyedOut = true;
		background.color = disabledColor;
	}

	public void MakeBackgroundOrange()
	{
		greyedOut = false;
		background.color = orangeColor;
	}

	public void MakeBackgroundWhite()
	{
		greyedOut = false;
		background.color = normalColor;
	}

	GameObject Receiver()
	{
		if (target != null)
		{
			return target;
		}
		return NGUI_TacOverlay.tacOverlay.gameObject;
	}

	void OnClick()
	{
		if (mDisabled)
		{
			return;
		}
		Receiver().SendMessage("ButtonPressed", buttonId);
	}

	void OnHover(bool isOver)
	{
		Receiver().SendMessage(isOver ? "OnMouseOver" : "OnMouseOut", buttonId, SendMessageOptions.DontRequireReceiver);
	}
}

using UnityEngine;

// A screen-space widget (NGUI sprite or label) that stays over a point of the world: a followed transform, or worldPosition
public class OverlayElement : MonoBehaviour
{
	[System.NonSerialized]
	public Transform target;
	public Vector3 targetOffset = new Vector3(0f, 2.3f, 0f);
	[System.NonSerialized]
	public Vector3 worldPosition;

	// Floating elements (hit tickers) rise and are destroyed when their life is over; 0 = stays
	public float lifeTime = 0f;
	public Vector3 riseSpeed = Vector3.zero;

	private bool mIsActive = true;

	public bool isActive
	{
		get
		{
			return mIsActive;
		}
		set
		{
			mIsActive = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.enabled = value;
			}
			UILabel label = GetComponent<UILabel>();
			if (label != null)
			{
				label.enabled = value;
			}
		}
	}

	void LateUpdate()
	{
		if (lifeTime > 0f)
		{
			worldPosition += riseSpeed * Time.deltaTime;
			lifeTime -= Time.deltaTime;
			if (lifeTime <= 0f)
			{
				Destroy(gameObject);
				return;
			}
		}

		if (!mIsActive)
		{
			return;
		}

		Vector3 point = (target != null) ? target.position + targetOffset : worldPosition;
		Vector3 screenPoint = GameManager.m.gameCamera.ActiveCamera.WorldToScreenPoint(point);
		float scale = OverlayManager.m.pixelSizeAdjustment;
		transform.localPosition = new Vector3((screenPoint.x - Screen.width * 0.5f) * scale, (screenPoint.y - Screen.height * 0.5f) * scale, (screenPoint.z < 0f) ? -10000f : 0f);
	}
}

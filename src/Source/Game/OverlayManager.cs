/*
 * Instantiates the icon and label prefabs under this transform. It sets the copies up as names
 * that follow a character, as cover, bomb, target and health icons, as a tutorial arrow at a world
 * point, or as damage tickers. The elements then place themselves each frame and read
 * pixelSizeAdjustment through the static m, which is set in Awake.
 */
using UnityEngine;

// Spawns the overlay elements (names, icons, hit tickers) under the NGUI panel it sits on
public class OverlayManager : MonoBehaviour
{
	public static OverlayManager m;

	// A prefab with an OverlayElement and a UISprite, and one with an OverlayElement and a UILabel
	public OverlayElement iconPrefab;
	public OverlayElement labelPrefab;

	// NGUI units per screen pixel
	public float pixelSizeAdjustment = 1f;

	public string fullCoverSprite = "UI_ICON_cover_full";
	public string halfCoverSprite = "UI_ICON_cover_half";
	public string bombSprite = "UI_ICON_bomb";
	public string targetSprite = "BC_Icons_surprise";
	public string healthSprite = "BC_Icons_stabilize";
	public string tutorialArrowSprite = "BC_Icons_arrowNext";

	public Color hitTickerColor = Color.white;
	public Color critHitTickerColor = new Color(0.984375f, 0.6796875f, 0.03515625f);
	public Color grazeHitTickerColor = Color.grey;
	public float tickerLifeTime = 1.2f;
	public Vector3 tickerRiseSpeed = new Vector3(0f, 1f, 0f);

	void Awake()
	{
		m = this;
	}

	OverlayElement Spawn(OverlayElement prefab)
	{
		OverlayElement element = Instantiate(prefab) as OverlayElement;
		element.transform.parent = transform;
		// Setting the parent keeps the world scale, so the local scale is reset to the prefab's to
		// size the element in panel units.
		element.transform.localScale = prefab.transform.localScale;
		// z -10000 is the value the element uses for points behind the camera, so it stays out of
		// sight until its first LateUpdate.
		element.transform.localPosition = new Vector3(0f, 0f, -10000f);
		element.gameObject.SetActive(true);
		return element;
	}

	// Icons start hidden: their users show the sprite when they place them
	OverlayElement SpawnIcon(string spriteName)
	{
		OverlayElement element = Spawn(iconPrefab);
		UISprite sprite = element.GetComponent<UISprite>();
		sprite.spriteName = spriteName;
		sprite.enabled = false;
		return element;
	}

	public OverlayElement SpawnName(PlayerCharacter pc)
	{
		OverlayElement element = Spawn(labelPrefab);
		// The name follows the character's transform, drawn at targetOffset above it in capitals.
		element.target = pc.transform;
		element.GetComponent<UILabel>().text = pc.myInfo.lastName.ToUpper();
		return element;
	}

	public OverlayElement SpawnFullCoverIcon()
	{
		return SpawnIcon(fullCoverSprite);
	}

	public OverlayElement SpawnHalfCoverIcon()
	{
		return SpawnIcon(halfCoverSprite);
	}

	public OverlayElement SpawnBombIcon()
	{
		return SpawnIcon(bombSprite);
	}

	public OverlayElement SpawnTargetIcon()
	{
		return SpawnIcon(targetSprite);
	}

	public OverlayElement SpawnHealthIcon()
	{
		return SpawnIcon(healthSprite);
	}

	public OverlayElement SpawnTutorialArrow(Vector3 position)
	{
		OverlayElement element = SpawnIcon(tutorialArrowSprite);
		element.worldPosition = position;
		// The arrow is the only icon shown at once; the other icons come back hidden from
		// SpawnIcon.
		element.GetComponent<UISprite>().enabled = true;
		return element;
	}

	OverlayElement SpawnTicker(Vector3 position, int damage, Color color)
	{
		OverlayElement element = Spawn(labelPrefab);
		element.worldPosition = position;
		// A nonzero lifeTime makes the label rise and then destroy itself; e.g. 1.2 s at a rise of
		// (0,1,0) climbs 1.2 world units.
		element.lifeTime = tickerLifeTime;
		element.riseSpeed = tickerRiseSpeed;
		UILabel label = element.GetComponent<UILabel>();
		label.text = damage.ToString();
		label.color = color;
		return element;
	}

	/// <summary>
	/// The three ticker kinds differ only in colour.
	/// </summary>
	public OverlayElement SpawnHitTicker(Vector3 position, int damage)
	{
		return SpawnTicker(position, damage, hitTickerColor);
	}

	public OverlayElement SpawnCritHitTicker(Vector3 position, int damage)
	{
		return SpawnTicker(position, damage, critHitTickerColor);
	}

	public OverlayElement SpawnGrazeHitTicker(Vector3 position, int damage)
	{
		return SpawnTicker(position, damage, grazeHitTickerColor);
	}
}

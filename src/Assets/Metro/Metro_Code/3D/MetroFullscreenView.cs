/*
 * Animates a panel between its normal layout and an enlarged fullscreen layout by easing its
 * transform toward target values every frame in Update. SetFullscreen switches the state: it
 * attaches or detaches the gesture handlers, hides or restores the text elements and the listed
 * objects, turns panel sliding off or on, and sets or clears the static ActiveInstance. While the
 * panel is fullscreen, its focus object is moved by drags, rotated by multi-finger drags, and
 * scaled by pinch or the scroll wheel, all within clamped ranges. When the panel leaves
 * fullscreen, the panel and the focus object ease back to the values captured in Start and
 * SetFocus.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetroFullscreenView : MonoBehaviour
{
	const float doubleClickTime		= 0.5f;
	
	public float scaleSpeed			= 8.0f;
	public const bool lockedPosition = true;
	
	// hacky magic
	public static MetroFullscreenView ActiveInstance = null;
	
	public GameObject stats;
	public GameObject activateButton;
	public GameObject title;
	public GameObject description;
	public GameObject focus;
	/// <summary>
	/// oldPos and oldScale are this panel's layout values from Start, and fullScale and fullPos are
	/// its fullscreen targets. The start and view fields hold the focus object's resting values and
	/// its fullscreen targets, both set by SetFocus.
	/// </summary>
	Vector3 oldPos;
	Vector3 oldScale;
	Vector3 fullScale;
	Vector3 fullPos;
	Vector3 startPos;
	Vector3 viewPos;
	Vector3 startScale;
	Vector3 viewScale;
	Quaternion startRotation;
	[System.NonSerialized]
	public bool isFullscreen		= false;
	public bool rotate				= true;
	/// <summary>
	/// Bounds in the focus object's local units. Drags clamp its position to the X and Y ranges,
	/// and pinch and scroll clamp its uniform scale to the scale range.
	/// </summary>
	float minX						= -20;
	float maxX						= 1000;
	float minY						= -700;
	float maxY						= -100;
	float minScale					= 900;
	float maxScale					= 3000;
	Vector3 oldTouchPos;
	/// <summary>
	/// Counts up by the frame time every frame; the two fullscreen buttons reset it to 1.5.
	/// </summary>
	float lastUp					= 0;
	/// <summary>
	/// Decided once per drag in OnDraggingStart and checked by OnDragging for the rest of that
	/// drag.
	/// </summary>
	bool dragAllowed			= true;
	
	public MetroFullScreenButton onButton;
	public MetroFullScreenButton offButton;
	
	// hack for color picker
	public Transform myDetailPanel = null;
	
	public List<GameObject> stuffToDeactivate;
	
	void Start()
	{
		oldPos			= transform.localPosition;
		oldScale		= transform.localScale;
		// A local scale of 1 becomes 4 here. fullPos is later applied to the world position,
		// whereas oldPos is applied as a local position.
		fullScale		= oldScale * 4;
		fullPos			= new Vector3(0, 0, -0.35f);
		
		SetFocus(focus);
		
		// Stats and ActivateButton are searched recursively under the grandparent, and Title and
		// Description under the parent. Any match found replaces the value assigned in the
		// inspector.
		if (transform.parent != null) {
			if (transform.parent.parent != null) {
				
				Transform tempStats = MetroHelper.GetChild(transform.parent.parent, "Stats");
				if (tempStats != null) {
					stats = tempStats.gameObject;
				}
				
				Transform tempTransform = MetroHelper.GetChild(transform.parent.parent, "ActivateButton");
				if (tempTransform != null) {
					activateButton = tempTransform.gameObject;
				}
			}
			Transform temp = MetroHelper.GetChild(transform.parent, "Title");
			if (temp != null) {
				title = temp.gameObject;
			}
			temp = MetroHelper.GetChild(transform.parent, "Description");
			if (temp != null) {
				description = temp.gameObject;
			}
		}
	}
	
	/// <summary>
	/// Set by any drag and cleared by SetFullscreen. While it is true, Update stops forcing the
	/// focus X back to viewPos.x.
	/// </summary>
	private bool hasMoved = false;
	
	/// <summary>
	/// A null argument is ignored, which keeps the previous focus and its targets.
	/// </summary>
	public void SetFocus(GameObject aFocus)
	{
		if (aFocus) {
			focus				= aFocus;
			startPos			= focus.transform.localPosition;
			startScale			= focus.transform.localScale;
			float tempX = focus.transform.localPosition.x;
			
			//Quickfix for larger ipad4. Dynamic calculation is difficult because of so many resources being replaced.
			// The value below was taken via testing on 6plus.
			if(tempX < 550 && myDetailPanel == null) tempX = 550;
			
			// Example: a focus X of 300 with no detail panel becomes 550. Update reads only X and
			// Z from this target.
			viewPos				= new Vector3(tempX, -384, -1200);
			
			viewScale				= startScale * 1.1f;
			startRotation		= focus.transform.rotation;
		}
	}
	
	void Update()
	{
		lastUp += Time.deltaTime;
		
		if (isFullscreen) {
			// The Lerp factor is scaleSpeed times the frame time. For example, 8 × 0.016 gives
			// 0.128, so each frame covers about 13% of the remaining distance. This produces an
			// ease-out, and Lerp clamps factors above 1.
			transform.localScale	= Vector3.Lerp(transform.localScale, fullScale, scaleSpeed * Time.deltaTime);
			transform.position		= Vector3.Lerp(transform.position, fullPos, scaleSpeed * Time.deltaTime);
			
			if (focus) {
				// X jumps straight to viewPos.x until the user drags, Z eases toward viewPos.z,
				// and Y stays where drags left it.
				Vector3 tempPos = Vector3.Lerp(focus.transform.localPosition, viewPos, scaleSpeed * Time.deltaTime);
				float tempX = viewPos.x;
				if(hasMoved)
					tempX = focus.transform.localPosition.x;
				focus.transform.localPosition = new Vector3(tempX, focus.transform.localPosition.y, tempPos.z);
				if (rotate) {
					float temp = focus.transform.localScale.x;
					// Each scroll-wheel unit adds 500 to the scale. The result is clamped to
					// 900–3000 and applied to all three axes, so the scale becomes uniform.
					temp += Input.GetAxis("Mouse ScrollWheel") * 500;
					temp = Mathf.Clamp(temp, minScale, maxScale);
					focus.transform.localScale = new Vector3(temp, temp, temp);
				}
			}
			oldTouchPos = Input.mousePosition;
		} else {
			transform.localScale	= Vector3.Lerp(transform.localScale, oldScale, scaleSpeed * Time.deltaTime);
			transform.localPosition	= Vector3.Lerp(transform.localPosition, oldPos, scaleSpeed * Time.deltaTime);
			
			if (focus) {
				focus.transform.localPosition	= Vector3.Lerp(focus.transform.localPosition, startPos, scaleSpeed * Time.deltaTime);
				focus.transform.localScale		= Vector3.Lerp(focus.transform.localScale, startScale, scaleSpeed * Time.deltaTime);
				focus.transform.rotation		= Quaternion.Lerp(focus.transform.rotation, startRotation, scaleSpeed * Time.deltaTime);
			}
			// Switching only when the state does not match avoids calling SetActive every frame.
			// It also requires stats to be non-null, because setActiveTextStuff uses stats without
			// checking it.
			if (ActiveInstance == null && stats != null && !stats.activeSelf) {
				setActiveTextStuff(true);
			} else if (ActiveInstance != null && stats != null && stats.activeSelf) {
				setActiveTextStuff(false);
			}
		}
	}
	
	public void SetFullscreen(bool aFullscreen)
	{
		hasMoved = false;
		
		// hack for showing popup windows on other panels
		if(myDetailPanel != null && MetroUISlider.Instance.GetCurrPanel() != myDetailPanel.name)
			return;
		
		// Only a focus with a Gun component can change state. Otherwise the method returns with
		// the state unchanged, although hasMoved has already been cleared.
		if(focus.GetComponent<Gun>() == null){
			return;
		}
		
		if (aFullscreen) {
			onButton.gameObject.SetActive(false);
			offButton.gameObject.SetActive(true);
			
			// Handlers are attached on entering fullscreen and detached on leaving, so gestures
			// reach this panel only while it is fullscreen.
			Gesture.onDraggingStartE	+= OnDraggingStart;
			Gesture.onDraggingE			+= OnDragging;
			Gesture.onMFDraggingE		+= OnMFDragging;
			Gesture.onPinchE			+= OnPinch;
		} else {
			onButton.gameObject.SetActive(true);
			offButton.gameObject.SetActive(false);
			
			Gesture.onDraggingStartE	-= OnDraggingStart;
			Gesture.onDraggingE			-= OnDragging;
			Gesture.onMFDraggingE		-= OnMFDragging;
			Gesture.onPinchE			-= OnPinch;
		}
		
		isFullscreen = aFullscreen;
		
		if (aFullscreen) {
			if (stats != null) {
				setActiveTextStuff(false);
			}
			if(stuffToDeactivate != null){
				foreach(var go in stuffToDeactivate){
					go.SetActive(false);
				}
			}
			// Turning sliding off keeps drags from moving the panels while they move the model.
			MetroUISlider.Instance.enableSliding = false;
			ActiveInstance = this;
			
		} else {
			if (stats != null) {
				setActiveTextStuff(true);
			}
			if(stuffToDeactivate != null){
				foreach(var go in stuffToDeactivate){
					go.SetActive(true);
				}
			}
			MetroUISlider.Instance.enableSliding = true;
			
			ActiveInstance = null;
			// Leaving fullscreen also closes the color picker and the equipment picker if either
			// is open.
			if (MetroColorpicker.IsActive) {
				MetroColorpicker.Hide();
			}
			if (MetroEquipmentpicker.IsActive) {
				MetroEquipmentpicker.Show(false, null, null);
			}
		}
	}
	
	public void ToggleFullscreen()
	{
		SetFullscreen(!isFullscreen);
	}
	
	public void OnDoubleClick()
	{
		ToggleFullscreen();
	}
	
	public void fullScreenUpButtonPressed(){
		lastUp = 1.5f;
		
		SetFullscreen(true);
	}
	
	public void fullScreenDownButtonPressed(){
		lastUp = 1.5f;
		
		SetFullscreen(false);
	}
	
	void OnDraggingStart(DragInfo dragInfo)
	{
		if (!isFullscreen) {
			return;
		}
		if (!focus) {
			return;
		}
		// While a picker is open, a drag that starts in the bottom 35% of the screen is ignored
		// for its whole length. For example, with a screen height of 1000, this applies when the
		// mouse y is below 350, since y is measured from the bottom.
		if (MetroColorpicker.IsActive || MetroEquipmentpicker.IsActive) {
			if (Input.mousePosition.y < Screen.height * 0.35f) {
				dragAllowed = false;
				return;
			}
		}
		dragAllowed = true;
	}
	
	void OnDragging(DragInfo dragInfo)
	{
		if(!dragAllowed)
			return;
		
		if (!isFullscreen) {
			return;
		}
		if (!focus) {
			return;
		}
		
		hasMoved = true;
		
		// A mouse drag with index 1 rotates the model instead of moving it.
		if (dragInfo.isMouse && dragInfo.index == 1) {
			OnMFDragging(dragInfo);
			return;
		}
		
		float newX = dragInfo.delta.x + focus.transform.localPosition.x;
		// Vertical drag distance is scaled by 0.6. X is clamped to −20…1000. Y is clamped to
		// −700…−100, or to −400…−100 while a picker is open.
		float newY = (dragInfo.delta.y * 0.6f) + focus.transform.localPosition.y;
		float newZ = focus.transform.localPosition.z;
		
		newX = Mathf.Clamp(newX, minX, maxX);
		if (MetroColorpicker.IsActive || MetroEquipmentpicker.IsActive) {
			newY = Mathf.Clamp(newY, minY + 300, maxY); // if up by color/weapon picker, less movement
		} else {
			newY = Mathf.Clamp(newY, minY, maxY);
		}
		
		focus.transform.localPosition = new Vector3(newX, newY, newZ);
	}
	
	void OnPinch(PinchInfo pinchInfo)
	{
		if (!isFullscreen) {
			return;
		}
		if (!focus) {
			return;
		}
		// The magnitude is clamped to ±100 and multiplied by −10, so a positive pinch shrinks the
		// model. For example, a magnitude of 20 takes a scale of 2000 down to 1800, and one event
		// changes the scale by at most 1000.
		pinchInfo.magnitude = Mathf.Clamp(pinchInfo.magnitude, -100, 100);
		float temp = focus.transform.localScale.x;
		temp += (pinchInfo.magnitude * -10);
		temp = Mathf.Clamp(temp, minScale, maxScale);
		focus.transform.localScale = new Vector3(temp, temp, temp);
	}
	
	void OnMFDragging(DragInfo dragInfo)
	{
		if (!isFullscreen) {
			return;
		}
		if (!focus) {
			return;
		}
		// A vertical drag tilts the model about the world X axis at 0.15 degrees per unit. A
		// horizontal drag turns it about the world Y axis at −0.4 degrees per unit. The local Z
		// angle is then zeroed so no roll builds up.
		focus.transform.Rotate(new Vector3(dragInfo.delta.y * 0.15f, dragInfo.delta.x * -0.4f, 0), Space.World);
		focus.transform.localEulerAngles = new Vector3(focus.transform.localEulerAngles.x, focus.transform.localEulerAngles.y, 0);
	}
	
	
	/// <summary>
	/// stats must be non-null; the other three elements are optional.
	/// </summary>
	void setActiveTextStuff(bool isActive) {
		stats.SetActive(isActive);
		if (activateButton != null) {
			activateButton.SetActive(isActive);
		}
		if (title != null) {
			title.SetActive(isActive);
		}
		if (description != null) {
			description.SetActive(isActive);
		}
	}
}

/*
 * Turns Unity mouse and touch input into a delayed single-finger press API, with all state held in
 * static fields. Tick must run once per frame before the getters are read. It records where and
 * when a press started and tracks per-frame and accumulated movement. It raises a one-shot press
 * flag only after the press has lasted timeDelay on GarnotixTimer. Two or more touches mark the
 * input as multi-finger, which blocks the held and released queries until a Tick sees no finger at
 * all.
 */
using UnityEngine;

public class GarnotixInput : MonoBehaviour 
{	
	public static bool wasHoveredObject = false;
	
	// mouse button down when finger is down delayed frames and time
	static float timeDelay = 0.15f;
	static float timeFirstFingerDown = 0.0f;
	static int frameDelay = 2;
	static int frameFirstFingerDown = 0;
	
	/// <summary>
	/// Set whenever two or more touches are seen, and cleared only in a Tick with no touch and no
	/// editor mouse hold, so dropping from two fingers to one keeps it set.
	/// </summary>
	public static bool multipleFingersDown = false;
	static float lastSingleFingerTime = 0.0f;
	static int lastSingleFingerFrame = 0;
	
	public static Vector3 positionOnDown = Vector3.zero;
	public static Vector3 lastPosition = Vector3.zero;
	/// <summary>
	/// Previous position minus current, so moving the pointer right or up gives a negative x or y.
	/// </summary>
	public static Vector3 fingerOneDelta = Vector3.zero;
	
	public static int framesDeltaWasZero = 0;
	public static float durationDeltaWasZero = 0.0f;
	
	public static Vector3 fingerOneDeltaDuringDelay = Vector3.zero;
	public static Vector3 fingerOneDeltaDuringDelayTime = Vector3.zero;
	public static float maxMoveDistanceDuringDelay = 10.0f;
	
	static bool mouseButtonDown = false;
	static bool mouseButtonWasDown = false;
	static bool didMouseMove = false;
	
	public static void Tick()
	{
		// Clearing this first makes the press flag true for exactly one Tick after it is raised
		// further down.
		if (mouseButtonDown)
			mouseButtonDown = false;
		if (!Input.GetMouseButton(0))
			mouseButtonWasDown = false;
		
		if (Input.GetMouseButtonDown(0)) 
		{
			frameFirstFingerDown = Time.frameCount;
			timeFirstFingerDown = GarnotixTimer.time;
			positionOnDown = Input.mousePosition;
			wasHoveredObject = UICamera.hoveredObject != null;
			fingerOneDeltaDuringDelay = Vector3.zero;
			lastPosition = Input.mousePosition;
			didMouseMove = false;
		}
		
		// multiple fingers in the last screen make this inactive
		if (Input.touchCount > 1) 
		{
			frameFirstFingerDown = 0;
			timeFirstFingerDown = 0.0f;
			multipleFingersDown = true;
		}
		else if (Input.touchCount == 1 || (Application.isEditor && Input.GetMouseButton(0)))
		{
			lastSingleFingerFrame = Time.frameCount;
			lastSingleFingerTime = GarnotixTimer.time;
			
			// determine movement
			fingerOneDelta = lastPosition - Input.mousePosition;
			Vector3 newFingerOneDelta = positionOnDown - Input.mousePosition;
			
			if (Mathf.Abs(newFingerOneDelta.x) > maxMoveDistanceDuringDelay
				|| Mathf.Abs(newFingerOneDelta.y) > maxMoveDistanceDuringDelay)
			{
				didMouseMove = true;
			}
			
			// Summing per-frame deltas gives the net displacement inside each window. The frame
			// window covers the press frame and the next one (frameDelay 2), and the time window
			// covers the first 0.15 seconds. The time sum is reset only when no finger is down.
			if (Time.frameCount - frameFirstFingerDown < frameDelay)
				fingerOneDeltaDuringDelay += fingerOneDelta;
			
			if (GarnotixTimer.time - timeFirstFingerDown < timeDelay)
				fingerOneDeltaDuringDelayTime += fingerOneDelta;
			
			if (fingerOneDelta == Vector3.zero) 
			{
				framesDeltaWasZero++;
			} else 
			{
				framesDeltaWasZero = 0;
			}
			
			if (fingerOneDelta == Vector3.zero) 
			{
				durationDeltaWasZero += GarnotixTimer.deltaTime;
			} else 
			{
				durationDeltaWasZero = 0.0f;
			}
			
			lastPosition = Input.mousePosition;
	
			// Example: for a press at time 1.00, the first Tick at 1.15 or later raises the flag
			// once. mouseButtonWasDown then stays true until the button is released, so the flag
			// cannot fire again during the same hold.
			if (!mouseButtonWasDown && GarnotixTimer.time - timeFirstFingerDown >= timeDelay)
			{
			 	mouseButtonDown = true;
			    mouseButtonWasDown = true;
			}
		} else
		{
			multipleFingersDown = false;
			fingerOneDeltaDuringDelay = Vector3.zero;
			fingerOneDeltaDuringDelayTime = Vector3.zero;
		}
	}
	
	public static bool GetMouseButtonDown()
	{
		if (mouseButtonDown)
			return true;
		
		return false;
	}
	
	public static bool GetMouseButton()
	{
		if (lastSingleFingerTime >= GarnotixTimer.time
			&& !multipleFingersDown
			&& GarnotixTimer.time - timeFirstFingerDown >= timeDelay)
		{
			return true;
		}

		return false;
	}
	
	public static bool GetMouseButtonUp()
	{
		// This works as a release test only if Tick already ran this frame. While a finger stays
		// down, Tick moves lastSingleFingerFrame to the current frame, so matching the previous
		// frame means the single finger went up this frame.
		if (lastSingleFingerFrame == (Time.frameCount - 1) && !multipleFingersDown)
		{
			return true;
		}
		
		return false;
	}
	
	public static bool FingerMovedOnFirstDown()
	{
		if (Mathf.Abs(fingerOneDeltaDuringDelayTime.x) > maxMoveDistanceDuringDelay)
			return true;
		
		if (Mathf.Abs(fingerOneDeltaDuringDelayTime.y) > maxMoveDistanceDuringDelay)
			return true;
		
		return false;
	}
	
	public static bool FingerMovedSinceFirstDown()
	{
		return didMouseMove;
	}
}

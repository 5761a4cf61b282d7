// Stand-in for the InputTouches gesture library's Gesture: its static events, raised by the start through the Raise* methods from typed drags, pinches and rotations.
public static class Gesture
{
	public delegate void DraggingStartHandler(DragInfo dragInfo);
	public delegate void DraggingHandler(DragInfo dragInfo);
	public delegate void MFDraggingHandler(DragInfo dragInfo);
	public delegate void PinchHandler(PinchInfo pinchInfo);
	public delegate void RotateHandler(RotateInfo rotateInfo);

	public static event DraggingStartHandler onDraggingStartE;
	public static event DraggingHandler onDraggingE;
	public static event MFDraggingHandler onMFDraggingE;
	public static event PinchHandler onPinchE;
	public static event RotateHandler onRotateE;

	public static void RaiseDragging(DragInfo dragInfo)
	{
		if (onDraggingE != null)
		{
			onDraggingE(dragInfo);
		}
	}

	public static void RaiseMFDragging(DragInfo dragInfo)
	{
		if (onMFDraggingE != null)
		{
			onMFDraggingE(dragInfo);
		}
	}

	public static void RaisePinch(PinchInfo pinchInfo)
	{
		if (onPinchE != null)
		{
			onPinchE(pinchInfo);
		}
	}

	public static void RaiseRotate(RotateInfo rotateInfo)
	{
		if (onRotateE != null)
		{
			onRotateE(rotateInfo);
		}
	}
}

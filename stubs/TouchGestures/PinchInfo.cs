// Stand-in for the InputTouches gesture library's PinchInfo: the pinch's magnitude this frame.
public class PinchInfo
{
	public float magnitude;
}

// Stand-in for the InputTouches gesture library's RotateInfo: the two-finger rotation's magnitude this frame.
public class RotateInfo
{
	public float magnitude;
}

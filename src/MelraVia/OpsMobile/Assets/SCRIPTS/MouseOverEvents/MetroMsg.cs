/// <summary>
/// Three values, naming OK and Cancel together, OK alone, or Cancel alone.
/// </summary>
public enum MetroMsg
{
	OKCancel,
	OKOnly,
	CancelOnly,
}

// Stand-in for NGUI 2.x UILabel: keeps its text and colour so the game's code can read them back (nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

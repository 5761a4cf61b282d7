/*
 * Holds the most recently awakened BattleConsole in the static c.
 */
using UnityEngine;

public class BattleConsole : MonoBehaviour
{
	public static BattleConsole c;

	void Awake()
	{
		c = this;
	}
}

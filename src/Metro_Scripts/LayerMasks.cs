using UnityEngine;

// Physics layer masks. Layers: 8 passable grid (and open doors), 9 environment, 10 player characters,
// 11 enemy characters, 12 impassable grid (and closed doors), 13 obstructions.
public class LayerMasks
{
	public const int passableGridLayer = 8;
	public const int environmentLayer = 9;
	public const int playerLayer = 10;
	public const int enemyLayer = 11;
	public const int impassableGridLayer = 12;
	public const int obstructionLayer = 13;

	public static int onlyPassableGrid = 1 << passableGridLayer;
	public static int onlyImpassableGrid = 1 << impassableGridLayer;
	public static int allGrid = (1 << passableGridLayer) | (1 << impassableGridLayer);
	public static int friendlyOrPassableGrid = (1 << playerLayer) | (1 << passableGridLayer);
	public static int enemyOrPassableGrid = (1 << enemyLayer) | (1 << passableGridLayer);
	public static int environmentAndObstructions = (1 << environmentLayer) | (1 << obstructionLayer);
	public static int environmentAndObstructionsAndImpassable = (1 << environmentLayer) | (1 << obstructionLayer) | (1 << impassableGridLayer);
}

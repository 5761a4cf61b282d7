using UnityEngine;

// A pooled marker lying on a grid cell (enemy cells, allowed cells, bomb cells)
public class CellVisual : PooledObject
{
}

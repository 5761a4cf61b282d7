/*
 * Keeps one colour for each cell of the first grid in cellColors and copies the array into a
 * texture on this object's material. reveal, hide and highlightCell each set a single cell.
 */
using UnityEngine;

// One texel per grid cell, laid over the grid: dark where never seen, dimmed where seen before, clear where visible
public class FogOfWar : MonoBehaviour
{
	public Color unseenColor = new Color(0f, 0f, 0f, 0.85f);
	public Color seenColor = new Color(0f, 0f, 0f, 0.5f);
	public Color visibleColor = new Color(0f, 0f, 0f, 0f);

	[System.NonSerialized]
	public Texture2D fogTexture;
	[System.NonSerialized]
	public Color[] cellColors;
	private int cellsWide;

	void CreateTexture()
	{
		GridManager.Grid grid = GridManager.gridManager.grids[0];
		cellsWide = grid.cellsWide;
		cellColors = new Color[grid.cellsWide * grid.cellsLong];
		for (int i = 0; i < cellColors.Length; ++i)
		{
			cellColors[i] = unseenColor;
		}
		fogTexture = new Texture2D(grid.cellsWide, grid.cellsLong);
		renderer.material.mainTexture = fogTexture;
	}

	void SetCell(int x, int z, Color col)
	{
		// The texture and array are built on first use, sized from grids[0], with every cell
		// starting as unseen.
		if (fogTexture == null)
		{
			CreateTexture();
		}
		// The index is row-major: with 20 cells wide, cell (3,2) is 43. The whole array is
		// uploaded again on every call.
		cellColors[z * cellsWide + x] = col;
		fogTexture.SetPixels(cellColors);
		fogTexture.Apply();
	}

	public void reveal(int x, int z)
	{
		SetCell(x, z, visibleColor);
	}

	public void hide(int x, int z)
	{
		SetCell(x, z, seenColor);
	}

	public void highlightCell(int x, int z, Color col)
	{
		SetCell(x, z, col);
	}
}

/*
 * Holds a tile-space box spanned by two corners and tests tile positions against it.
 */
using UnityEngine;
using Game.Tile;
using Common.Math;

public class TileRectangularBounds : MonoBehaviour
{
	[SerializeField]
	private TileAabb tileBox;

	public void Init ( IntVector2 min, IntVector2 max )
	{
		tileBox = new TileAabb ();
		// The box is cleared first, so it spans only the two corners given.
		tileBox.Empty ();
		tileBox.Add ( min );
		tileBox.Add ( max );
	}

	public bool Contains (IntVector2 p)
	{
		return tileBox.Contains ( p );
	}

	public TileAabb TileBox
	{
		get
		{
			return tileBox;
		}
	}
}

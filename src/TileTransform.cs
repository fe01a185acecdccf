/*
 * Reports this object's current tile by converting its world position through a map dimension,
 * which Init must supply first.
 */
using Common.Math;
using Game.Tile;

public class TileTransform : BaseBehaviour
{
	private TileMapDimension dimension;

	public void Init ( TileMapDimension dimension )
	{
		this.dimension = dimension;
		Assertion.AssertNotNull ( this.dimension, "this.dimension" );
	}

	public IntVector2 TilePosition
	{
		get
		{
			// Computed on each read, so it follows the object as it moves.
			return dimension.ResolveWorldToTile ( SelfTransform.position );
		}
	}

	public TileMapDimension Dimension
	{
		get
		{
			return dimension;
		}
	}
}

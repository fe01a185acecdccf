/*
 * Moves this object to a base position plus a whole number of tiles, using the tile units from the
 * parser's map dimension; z is left unchanged.
 */
using UnityEngine;
using Common.Math;

public class TileMapViewPositionFixer : MonoBehaviour
{
	[SerializeField]
	private TileMapParser tileMapParser = null;

	[SerializeField]
	private Vector3 basePosition;

	[SerializeField]
	private IntVector2 offset;

	public void FixPosition ()
	{
		Assertion.AssertNotNull ( tileMapParser );
		float horizontalUnit = tileMapParser.TileMapDimension.HorizontalUnit;
		float verticalUnit = tileMapParser.TileMapDimension.VerticalUnit;
		Vector3 pos = transform.position;
		// For example, a base x of 10, a horizontal unit of 2 and an offset x of 3 give x = 16.
		pos.x = basePosition.x + horizontalUnit * offset.x;
		pos.y = basePosition.y + verticalUnit * offset.y;
		transform.position = pos;
	}
}

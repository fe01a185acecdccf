/*
 * Gives the Manhattan distance between two tile positions; the class cannot be instantiated.
 */
using UnityEngine;
using Common.Math;

namespace Game.Tile
{
	public class TileUtils
	{
		private TileUtils ()
		{

		}
	
		public static int Distance ( IntVector2 a, IntVector2 b )
		{
			// For example, (1,2) and (4,0) give 3 + 2 = 5.
			return Mathf.Abs ( b.x - a.x ) + Mathf.Abs ( b.y - a.y );
		}
	}
}

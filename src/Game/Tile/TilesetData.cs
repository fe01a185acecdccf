/*
 * Empty class with a public parameterless constructor and no other members.
 */
namespace Game.Tile
{
	public class TilesetData
	{
		public TilesetData ()
		{

		}
	}
}

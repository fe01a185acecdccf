/*
 * Draws a tile map as editor gizmos: a filled cube for each nonzero cell of the "Buildings" and
 * "PathView" layers, then a white grid of tile borders over the whole map. Reset must be given a
 * map before Draw does anything, because Draw returns while the map is null. Reset also recomputes
 * the shared map dimension and, from its units, the cube size. All cubes and lines are placed at
 * the owner transform's z.
 */
using UnityEngine;

namespace Game.Tile
{
	/**
	 * Renders the specified tile map in the editor.
	 */
	public class TileMapGizmo
	{
		private TileMap tileMap;

		private TileMapDimension mapDimension;

		private Transform ownerTransform;

		/// <summary>
		/// Set in Reset from the dimension's tile units, with zero depth, so each cube is one tile
		/// wide and high and flat.
		/// </summary>
		private Vector3 tileSize;

		public TileMapGizmo ( int screenWidth, int screenHeight, Transform ownerTransform )
		{
			mapDimension = new TileMapDimension ( screenWidth, screenHeight );
			this.ownerTransform = ownerTransform;
		}

		public void Reset ( TileMap tileMap )
		{
			this.tileMap = tileMap;
			mapDimension.Reset ( tileMap );
			this.tileSize = new Vector3 ( mapDimension.HorizontalUnit, mapDimension.VerticalUnit, 0 );
		}

		public void Draw ()
		{
			if ( tileMap == null )
			{
				return;
			}

			RenderLayers ();
			RenderGrid ();
		}

		private void RenderLayers ()
		{
			RenderLayer ( tileMap.GetLayer ( "Buildings" ) );
			RenderLayer ( tileMap.GetLayer ( "PathView" ) );
		}

		private void RenderLayer ( TileLayer layer )
		{
			// A map without this layer has nothing of it to draw.
			if ( layer == null )
			{
				return;
			}

			for ( int i = 0 ; i < layer.Width ; ++i )
			{
				for ( int j = 0 ; j < layer.Height ; ++j )
				{
					int tiledValue = layer.GetValueAt ( i, j );
					// A value of 0 marks an empty cell, so nothing is drawn there.
					if ( tiledValue == 0 )
					{
						continue;
					}
					Gizmos.color = TileDescription.ConvertToTileDescription ( tiledValue ).Color;
					Vector3 tileCenterPosition = mapDimension.ResolveTileCenterWorldPosition ( i, j );
					// The resolved center's z is replaced with the owner's z, so cubes sit in the
					// same plane as the grid lines.
					tileCenterPosition.z = ownerTransform.position.z;
					Gizmos.DrawCube ( tileCenterPosition, tileSize );
				}
			}
		}

		private void RenderGrid ()
		{
			Gizmos.color = Color.white;

			Vector3 a, b;
			float z = ownerTransform.position.z;
			// A map n tiles high has n + 1 horizontal borders, hence the <= bound: 3 rows give 4
			// lines, from Top down to Top - 3 * VerticalUnit.
			for ( int i = 0 ; i <= tileMap.Height ; ++i )
			{
				// Rows run downward from Top, so y shrinks as i grows.
				float y = mapDimension.Top - i * mapDimension.VerticalUnit;
				a.x = mapDimension.Left;
				a.y = y;
				a.z = z;
				b.x = mapDimension.Right;
				b.y = y;
				b.z = z;
				Gizmos.DrawLine ( a, b );
				
			}
			for ( int i = 0 ; i <= tileMap.Width ; ++i )
			{
				// Columns run rightward from Left, so x grows by one HorizontalUnit per column.
				float x = mapDimension.Left + i * mapDimension.HorizontalUnit;
				a.x = x;
				a.y = mapDimension.Top;
				a.z = z;
				b.x = x;
				b.y = mapDimension.Bottom;
				b.z = z;
				Gizmos.DrawLine ( a, b );
			}
		}
	}
}

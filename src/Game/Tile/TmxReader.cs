using System.Collections.Generic;
using Velrivex.Xml;

namespace Game.Tile
{
	/// <summary>
	/// Reads a Tiled map file (layers in Tiled's XML tile encoding) into a TileMap.
	/// </summary>
	public static class TmxReader
	{
		public static TileMap Read ( string tmxText )
		{
			AgXmlNode mapNode = new AgXmlReader ().Read ( tmxText ).FindFirstNodeInChildren ( "map" );
			Assertion.AssertNotNull ( mapNode, "map" );

			List < TileLayer > layers = new List < TileLayer > ();
			List < TiledObjectGroup > objectGroups = new List < TiledObjectGroup > ();
			foreach ( AgXmlNode child in mapNode.Children )
			{
				if ( "layer".Equals ( child.TagName ) )
				{
					layers.Add ( ReadLayer ( child ) );
				}
				else if ( "objectgroup".Equals ( child.TagName ) )
				{
					objectGroups.Add ( new TiledObjectGroup ( child ) );
				}
			}

			return new TileMap ( mapNode.GetAttributeAsInt ( "width" ), mapNode.GetAttributeAsInt ( "height" ),
				mapNode.GetAttributeAsInt ( "tilewidth" ), mapNode.GetAttributeAsInt ( "tileheight" ), layers, objectGroups );
		}

		/// <summary>
		/// Cells come row by row from the top left; Tiled writes an empty cell as a tile without a gid.
		/// </summary>
		private static TileLayer ReadLayer ( AgXmlNode layerNode )
		{
			int width = layerNode.GetAttributeAsInt ( "width" );
			int height = layerNode.GetAttributeAsInt ( "height" );
			AgXmlNode data = layerNode.FindFirstNodeInChildren ( "data" );
			Assertion.Assert ( data != null && !data.HasAttribute ( "encoding" ), "Layers must use the XML tile encoding" );
			Assertion.Assert ( data.Children.Count == width * height, "One tile per cell" );

			int[] values = new int[width * height];
			for ( int i = 0 ; i < values.Length ; ++i )
			{
				AgXmlNode tile = data.Children[i];
				values[i] = tile.HasAttribute ( "gid" ) ? tile.GetAttributeAsInt ( "gid" ) : 0;
			}
			return new TileLayer ( layerNode.GetAttribute ( "name" ), width, height, values );
		}
	}
}

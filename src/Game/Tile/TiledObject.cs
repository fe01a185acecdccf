/*
 * Reads one "object" XML element into a name, a top-left position, a width, a height and optional
 * string properties, and answers property lookups. The constructor asserts the tag, reads the
 * attributes, then parses any properties child. When there is no properties child, the dictionary
 * stays null, so HasProperty returns false for every name.
 */
using System.Collections.Generic;
using Velrivex.Xml;
using Common.Math;

namespace Game.Tile
{
	public class TiledObject
	{
		private string name;

		private IntVector2 topLeftPosition;

		private int width;

		private int height;

		private Dictionary < string, string > properties;

		public TiledObject ( AgXmlNode objectNode )
		{
			Assertion.Assert ( "object".Equals ( objectNode.TagName ), "The specified node must be an 'object': " + objectNode.TagName );

			this.name = objectNode.GetAttribute ( "name" );
			int x = objectNode.GetAttributeAsInt ( "x" );
			int y = objectNode.GetAttributeAsInt ( "y" );
			this.topLeftPosition = new IntVector2 ( x, y );
			this.width = objectNode.GetAttributeAsInt ( "width" );
			this.height = objectNode.GetAttributeAsInt ( "height" );

			ParseProperties ( objectNode );
		}

		private void ParseProperties ( AgXmlNode objectNode )
		{
			AgXmlNode properties = objectNode.FindFirstNodeInChildren ( "properties" );
			if ( properties == null )
			{
				return;
			}
			this.properties = new Dictionary < string, string > ();
			// Children not tagged "property" are ignored.
			foreach ( AgXmlNode property in properties.Children )
			{
				if ( "property".Equals ( property.TagName ) )
				{
					string name = property.GetAttribute ( "name" );
					string value = property.GetAttribute ( "value" );
					// If two properties share a name, the later value overwrites the earlier one.
					this.properties[name] = value;
				}
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public IntVector2 TopLeftPosition
		{
			get
			{
				return topLeftPosition;
			}
		}

		public IntVector2 CenterPosition
		{
			get
			{
				// The center is the top-left corner plus half the size, rounded down by the shift.
				// For example, top-left (10,20) with width 5 and height 4 gives (12,22).
				IntVector2 pos = new IntVector2 ( TopLeftPosition.x, TopLeftPosition.y );
				pos.x += Width >> 1;
				pos.y += Height >> 1;
				return pos;
			}
		}

		public int Width
		{
			get
			{
				return width;
			}
		}

		public bool HasProperty ( string name )
		{
			return properties != null && properties.ContainsKey ( name );
		}

		public string GetProperty ( string name )
		{
			// If the assertion does not stop execution, indexing a missing key throws, as does
			// indexing when properties is null.
			Assertion.Assert ( HasProperty ( name ), "The object must contain the specified property: " + name );
			return properties[name];
		}
	}
}

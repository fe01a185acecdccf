/*
 * Builds the list of TiledObject entries from the "object" children of an "objectgroup" XML
 * element, keeps the group's name, and finds objects by name.
 */
using System.Collections.Generic;
using Velrivex.Xml;
using Common.Math;

namespace Game.Tile
{
	[System.Serializable]
	public class TiledObjectGroup
	{
		[UnityEngine.SerializeField]
		private string name;

		private List < TiledObject > objectList;

		public TiledObjectGroup ( AgXmlNode objectGroupNode )
		{
			Assertion.Assert ( "objectgroup".Equals ( objectGroupNode.TagName ), "The specified node must be 'objectgroup': " + objectGroupNode.TagName );

			this.name = objectGroupNode.GetAttribute ( "name" );
			// The capacity counts every child, including children that are not objects, so it can
			// exceed the final count.
			this.objectList = new List < TiledObject > ( objectGroupNode.Children.Count );
			
			foreach ( AgXmlNode child in objectGroupNode.Children )
			{
				if ( "object".Equals ( child.TagName ) )
				{
					TiledObject obj = new TiledObject ( child );
					objectList.Add ( obj );
				}
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public IEnumerable < TiledObject > Objects
		{
			get
			{
				return objectList;
			}
		}

		public TiledObject GetObjectWithName ( string name )
		{
			Assertion.AssertNotEmpty ( name, "name" );

			// This is a linear search, and the first match wins when names repeat.
			foreach ( TiledObject obj in objectList )
			{
				if ( name.Equals ( obj.Name ) )
				{
					return obj;
				}
			}

			// When no object matches, it asserts and returns null.
			Assertion.Assert ( false, "Can't resolve tile object with name: " + name );
			return null;
		}
	}
}

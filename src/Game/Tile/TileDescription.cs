/*
 * Fixed set of tile kinds decoded from integer tile values, each with a name, a value and a
 * display color.
 */
using UnityEngine;

namespace Game.Tile {
	public class TileDescription {
		private const int TILED_BLANK = 0;
		private const int TILED_PATH_VIEW = 1025;

		private string name;
		private int intValue;
		private Color color;

		private TileDescription(string name, int intValue, Color color) {
			this.name =  name;
			this.intValue = intValue;
			this.color = color;
		}

		private static readonly TileDescription BLANK = new TileDescription("Blank", TILED_BLANK, Color.black);
		public static readonly TileDescription PATH_VIEW = new TileDescription("Path", TILED_PATH_VIEW, Color.red);

		/// <summary>
		/// Only the path value maps to PATH_VIEW; every other integer, including unknown ones,
		/// falls back to BLANK.
		/// </summary>
		public static TileDescription ConvertToTileDescription(int intValue) {
			switch (intValue) {
				case TILED_PATH_VIEW:
					return PATH_VIEW;
			}
			return BLANK;
		}

		public Color Color {
			get { return color; }
		}

		public int IntValue {
			get { return intValue; }
		}

		/// <summary>
		/// Same as IntValue; Tile combines these with bitwise OR, so BLANK's zero adds nothing.
		/// </summary>
		public int BitValue {
			get { return IntValue; }
		}

		public string Name {
			get { return name; }
		}
	}
}

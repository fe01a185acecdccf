/*
 * One named layer of a tile map, storing its values in a flat row-major array and answering
 * neighbor and rectangle checks on them.
 */
using System;
using UnityEngine;

using Common.Math;

namespace Game.Tile {
	[Serializable]
	public class TileLayer {
		[SerializeField]
		private string name;
		
		[SerializeField]
		private int width;

		[SerializeField]
		private int height;

		[SerializeField]
		private int[] tileValues;

		public TileLayer(string name, int width, int height, int[] mapValues) {
			this.name = name;
			this.width = width;
			this.height = height;
			this.tileValues = mapValues;
		}

		public string Name {
			get { return name; }
		}

		public int GetValueAt(int x, int y) {
			// Row-major: (2,1) in a layer 10 wide reads index 12. There is no bounds check, so x
			// must stay within 0..width-1 or the read lands in another row.
			int index = x + y * width;
			return tileValues[index];
		}

		public int GetValueAt(IntVector2 tilePos) {
			return GetValueAt(tilePos.x, tilePos.y);
		}

		public int Height {
			get { return height; }
		}

		public int Width {
			get { return width; }
		}

		/// <summary>
		/// True when neither the left nor the upper neighbor holds the same value, so the cell
		/// starts its run from the top-left; edge cells skip the neighbor they lack.
		/// </summary>
		public bool IsTopLeft(IntVector2 pos) {
			int posValue = GetValueAt(pos.x, pos.y);
			// check left
			if (pos.x > 0) {
				int leftVal = GetValueAt(pos.x - 1, pos.y);
				if (leftVal == posValue) {
					return false;
				}
			}

			if (pos.y > 0) {
				int topVal = GetValueAt(pos.x, pos.y - 1);
				if (topVal == posValue) {
					return false;
				}
			}

			return true;
		}

		public bool IsSameTileValues(IntVector2 topLeft, int checkWidth, int checkHeight, int checkValue) {
			for (int i = 0; i < checkWidth; i++) {
				for (int j = 0; j < checkHeight; j++) {
					int tx = topLeft.x + i;
					int ty = topLeft.y + j;
					int val = GetValueAt(tx, ty);
					if (val != checkValue) {
						return false;
					}
				}
			}
			return true;
		}
	}
}

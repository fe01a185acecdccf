/*
 * Holds a parsed tile map: its size in tiles, the pixel size of one tile, and its tile layers and
 * object groups, which callers look up by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tile {
	[Serializable]
	public class TileMap {

		[SerializeField]
		private int width;

		[SerializeField]
		private int height;

		[SerializeField]
		private int tileWidth;

		[SerializeField]
		private int tileHeight;

		/// <summary>
		/// Without SerializeField these lists stay outside Unity's serialization, so only the four
		/// sizes survive it and both lists must come through the constructor.
		/// </summary>
		private List<TileLayer> layers;
		
		private List<TiledObjectGroup> objectGroups;

		public TileMap(int width, int height, int tileWidth, int tileHeight, List<TileLayer> layers, List<TiledObjectGroup> objectGroups) {
			this.width = width;
			this.height = height;

			this.tileWidth = tileWidth;
			this.tileHeight = tileHeight;

			this.layers = layers;
			this.objectGroups = objectGroups;
		}

		/// <summary>
		/// Linear scan returning the first layer whose name matches exactly, or null if none does.
		/// </summary>
		public TileLayer GetLayer(string name) {
			foreach (TileLayer layer in layers) {
				if (layer.Name.Equals(name)) {
					return layer;
				}
			}
			return null;
		}

		public TiledObjectGroup GetObjectGroup(string name) {
			foreach (TiledObjectGroup objectGroup in objectGroups) {
				if (objectGroup.Name.Equals(name)) {
					return objectGroup;
				}
			}
			return null;
		}

		public IEnumerable<TileLayer> Layers {
			get { return layers; }
		}

		public int Height {
			get { return height; }
		}

		public int Width {
			get { return width; }
		}

		public int TileHeight {
			get {
				return tileHeight;
			}
		}

		public int TileWidth {
			get { return tileWidth; }
		}
	}
}

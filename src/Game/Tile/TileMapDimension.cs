/*
 * Converts between tile coordinates, pixel coordinates and world positions for a tile map centered
 * on the world origin. Reset must be called with the map before any resolve method, since it
 * derives the world size of one tile from the screen height and the map's extents from that. Tile
 * rows grow downward from Top while world y grows upward, so y conversions subtract from Top.
 */
using System;
using UnityEngine;

using Common.Math;
using Game.Tile;

namespace Game.Tile {
	[Serializable]
	public class TileMapDimension {
		private TileMap tileMap;
		[SerializeField]
		private int screenWidth;
		[SerializeField]
		private int screenHeight;

		[SerializeField]
		private float vUnit;
		[SerializeField]
		private float hUnit;

		// world position
		[SerializeField, HideInInspector]
		private float top;
		[SerializeField, HideInInspector]
		private float bottom;
		[SerializeField, HideInInspector]
		private float right;
		[SerializeField, HideInInspector]
		private float left;
		[SerializeField, HideInInspector]
		private float unitsPerPixel;

		public TileMapDimension(int screenWidth, int screenHeight) {
			this.screenWidth = screenWidth;
			this.screenHeight = screenHeight;
		}

		public void Reset(TileMap tileMap) {
			this.tileMap = tileMap;
			// With tileHeight 32 and screenHeight 640, vUnit = 32 / 320 = 0.1 world units per
			// tile; hUnit divides the tile width by the same half screen height.
			vUnit = tileMap.TileHeight / (screenHeight * 0.5f);
			hUnit = tileMap.TileWidth / (screenHeight * 0.5f);

			unitsPerPixel = vUnit / tileMap.TileHeight;

			// The map is centered on the origin: 20 tiles high at vUnit 0.1 gives top = 1 and
			// bottom = -1.
			top = vUnit * (tileMap.Height * 0.5f);
			bottom = -top;
			right = hUnit * (tileMap.Width * 0.5f);
			left = -right;
		}

		public IntVector2 ResolveWorldToTile(Vector3 position) {
			// The int cast truncates toward zero, so points up to one tile outside the left or top
			// edge still resolve to 0.
			int x = (int)((position.x - left) / hUnit);
			int y = (int)((top - position.y) / vUnit);
			return new IntVector2(x, y);
		}

		public Vector3 ResolveTileTopLeftWorldPosition(int tileX, int tileY) {
			// This gets the left most position in x-axis.
			float x = left + tileX * hUnit;
			// This gets the top most possition in y-axis.
			float y = top - tileY * vUnit;
			return new Vector3(x, y, 0);
		}

		public Vector3 ResolveTileCenterWorldPosition(int tileX, int tileY) {
			Vector3 pos = ResolveTileTopLeftWorldPosition(tileX, tileY);
			pos.x += hUnit * 0.5f;
			pos.y -= vUnit * 0.5f;
			return pos;
		}

		public Vector3 ResolveTileBottomRightWorldPosition(int tileX, int tileY) {
			Vector3 pos = ResolveTileTopLeftWorldPosition(tileX, tileY);
			pos.x += hUnit;
			pos.y -= vUnit;
			return pos;
		}

		public Vector3 ResolveTileCenterWorldPosition(IntVector2 pos) {
			return ResolveTileCenterWorldPosition(pos.x, pos.y);
		}

		public Vector3 ResolveCenterWorldPosition(TileAabb box) {
			Assertion.Assert(!box.IsEmpty(), "Box should not be empty.");
			Vector3 min = ResolveTileCenterWorldPosition(box.Min);
			Vector3 max = ResolveTileCenterWorldPosition(box.Max);
			return (min + max) * 0.5f;
		}

		public Vector3 ResolveWorldPosition(IntVector2 pixelCoords) {
			Vector3 ret = new Vector3();
			ret.x = left + pixelCoords.x * unitsPerPixel;
			ret.y = top - pixelCoords.y * unitsPerPixel;
			ret.z = 0f;
			return ret;
		}

		public float Bottom {
			get { return bottom; }
		}

		public float HorizontalUnit {
			get {
				return hUnit;
			}
		}

		public float Left {
			get { return left; }
		}

		public float Right {
			get { return right; }
		}

		public float Top {
			get { return top; }
		}

		public float VerticalUnit {
			get { return vUnit; }
		}

		public int MapWidth {
			get { return tileMap.Width; }
		}

		public int MapHeight {
			get { return tileMap.Height; }
		}

		public float GetMapZPosition(float y, float startZ, float endZ) {
			float up = Top;
			float bot = Bottom;
			
			// ratio is 0 at Top and 1 at Bottom, so z moves linearly from startZ to endZ; a y
			// outside the map extrapolates past them.
			float ratio = (y - up) / (bot - up);
			return startZ + ratio * (endZ - startZ);
		}
	}
}

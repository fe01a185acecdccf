/*
 * A map cell at a tile position whose descriptions are kept as the bitwise OR of their BitValue.
 */
using System;
using UnityEngine;

using Common.Math;
using Game.Tile;

[Serializable]
public class Tile {
	[SerializeField, HideInInspector]
	private int bitDescription;

	[SerializeField]
	private IntVector2 position;

	public Tile(IntVector2 position) {
		this.position = position;
		this.bitDescription = 0;
	}

	public void AddDescription(int tileValue) {
		TileDescription desc = TileDescription.ConvertToTileDescription(tileValue);
		AddDescription(desc);
	}

	public void AddDescription(TileDescription desc) {
		bitDescription |= desc.BitValue;
	}

	/// <summary>
	/// True when any bit is shared, so a description with BitValue 0 never matches.
	/// </summary>
	public bool HasDescription(TileDescription desc) {
		return (bitDescription & desc.BitValue) > 0;
	}

	public bool IsEmpty() {
		return bitDescription == 0;
	}

	public IntVector2 TilePosition {
		get { return position; }
	}
}

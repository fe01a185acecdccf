/*
 * Tells whether another tile transform lies within a Manhattan distance of this object's tile.
 */
using UnityEngine;
using Game.Tile;
using Common.Math;

[RequireComponent ( typeof ( TileTransform ) )]
public class TileRange : MonoBehaviour
{
	[SerializeField]
	private int distance;
	private TileTransform selfTransform;

	private void Awake ()
	{
		selfTransform = GetComponent< TileTransform > ();
	}

	public int Distance
	{
		get
		{
			return distance;
		}
		set
		{
			distance = value;
		}
	}

	public bool IsInRange (TileTransform other)
	{
		IntVector2 a = selfTransform.TilePosition;
		IntVector2 b = other.TilePosition;
		int manhattenDistance = TileUtils.Distance ( a, b );
		// The range is inclusive. For example, (0,0) and (2,1) are 3 apart, so they are in range
		// when Distance is 3 or more.
		return manhattenDistance <= distance;
	}
}

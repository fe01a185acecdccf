/*
 * MonoBehaviour keeping an Inspector-set camera and input layer name beside an InputLayer
 * reference.
 */
using UnityEngine;

using Common.Math;
using Common.Input;
using Game.Tile;

public class TileLayerInputListener : MonoBehaviour {
	[SerializeField]
	private Camera referenceCamera;

	[SerializeField]
	private string inputLayerName;

	private InputLayer inputLayer;
}

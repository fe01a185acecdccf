/*
 * Read-only static vectors for the origin and for unit scale.
 */
using UnityEngine;

/// <summary>Shared vector constants.</summary>
public static class VectorUtils {
    public static readonly Vector3 ZERO = new Vector3(0, 0, 0);
    public static readonly Vector3 ONE = new Vector3(1, 1, 1);
}

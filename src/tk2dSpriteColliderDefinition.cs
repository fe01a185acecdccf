/*
 * Serializable description of one box or circle collider shape, with an origin and angle, that
 * keeps its shape data in generic vector and float arrays.
 */
using UnityEngine;

[System.Serializable]
public class tk2dSpriteColliderDefinition
{
    public enum Type
    {
        Box,
        Circle,
    }

    public Type type;
    public Vector3 origin;
    public float angle;

    public string name = string.Empty;
    public Vector3[] vectors = new Vector3[0];
    public float[] floats = new float[0];

    public tk2dSpriteColliderDefinition(Type type, Vector3 origin, float angle)
    {
        this.type = type;
        this.origin = origin;
        this.angle = angle;
    }

    public float Radius
    {
        // A circle keeps its radius in floats[0] and a box its size in vectors[0]. The other shape
        // reads 0 or zero, and an empty array for the matching shape throws
        // IndexOutOfRangeException.
        get { return type == Type.Circle ? floats[0] : 0f; }
    }

    public Vector3 Size
    {
        get { return type == Type.Box ? vectors[0] : Vector3.zero; }
    }
}

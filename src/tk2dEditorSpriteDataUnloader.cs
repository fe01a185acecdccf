/*
 * Provides register and unregister hooks for sprite collection data, but both method bodies are
 * empty.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dEditorSpriteDataUnloader : MonoBehaviour
{
	public static void Register(tk2dSpriteCollectionData data)
	{
	}
	
	public static void Unregister(tk2dSpriteCollectionData data)
	{
	}
}

/*
 * Builds an id-to-clip dictionary from the inspector entries in Awake, so ContainsClip and GetClip
 * work only after Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Clips by id (a BuildingId or a UnitId), as set in the inspector.</summary>
public class AudioClipMap : MonoBehaviour {

	[SerializeField]
	private Entry[] entries;

	private Dictionary<string, AudioClip> clipMap;

	[System.Serializable]
	public class Entry {
		public string id;
		public AudioClip clip;
	}

	private void Awake() {
		clipMap = new Dictionary<string, AudioClip>();
		for (int i = 0; i < entries.Length; i++) {
			Assertion.AssertNotNull(entries[i].clip);
			// Assigning by index rather than with Add means a repeated id keeps the last entry's
			// clip instead of throwing.
			clipMap[entries[i].id] = entries[i].clip;
		}
	}

	public bool ContainsClip(string id) {
		return clipMap.ContainsKey(id);
	}

	public AudioClip GetClip(string id) {
		// An unknown id throws KeyNotFoundException, so call ContainsClip first when the id may be
		// absent.
		return clipMap[id];
	}
}

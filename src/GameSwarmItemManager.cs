/*
 * Runs the base class's initialization in Awake and advances the base class every frame through
 * FrameUpdate.
 */
using UnityEngine;

using Game;
using Common.Debug;
using Common.Pooling;

public class GameSwarmItemManager : SwarmItemManager {
		
	private void Awake() {
		Initialize();
	}
	
	private void Update() {
		FrameUpdate();
	}

}

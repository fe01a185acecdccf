/*
 * Gives each Combat one CombatSession, made from the CombatSession prefab the first time it is
 * requested, and keeps it in sessionMap. Request, GetExistingSession and HasExistingSession all
 * read that map. Each time the 3-second killScheduler reports elapsed, sessions with no blockers
 * are killed and dropped, so a later Request for the same Combat builds a new session.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

[RequireComponent(typeof(PrefabManager))]
public class CombatSystem : MonoBehaviour {

	private const string PREFAB_NAME = "CombatSession";

	private PrefabManager prefabManager;

	private Dictionary<Combat, CombatSession> sessionMap = new Dictionary<Combat, CombatSession>();

	private CountdownTimer killScheduler = new CountdownTimer(3.0f);
	private List<Combat> killList = new List<Combat>();

	private void Awake() {
		prefabManager = GetComponent<PrefabManager>();
	}

	/// <summary>
	/// Returns the stored session when one exists, so repeated requests for a combat share one
	/// session until a sweep removes it.
	/// </summary>
	public CombatSession Request(Combat target) {
		if(sessionMap.ContainsKey(target)) {
			return sessionMap[target];
		}
		GameObject prefabInstance = prefabManager.Request(PREFAB_NAME);
		CombatSession combatSession = prefabInstance.GetComponent<CombatSession>();
		Assertion.AssertNotNull(combatSession);
		combatSession.Init(target);
		sessionMap[target] = combatSession;
		return combatSession;
	}

	public CombatSession GetExistingSession(Combat target) {
		// Callers must check HasExistingSession first; unlike Request this never creates a
		// session.
		Assertion.Assert(HasExistingSession(target));
		return sessionMap[target];
	}

	public bool HasExistingSession(Combat target) {
		return sessionMap.ContainsKey(target);
	}

	private void Update() {
		killScheduler.Update();
		if(killScheduler.HasElapsed()) {
			KillSessions();
		}
	}

	/// <summary>
	/// Targets are gathered first and removed in a second loop, because removing from sessionMap
	/// while enumerating its Values would throw.
	/// </summary>
	private void KillSessions() {
		killList.Clear();
		foreach(CombatSession session in sessionMap.Values) {
			if(session.HasBlockers() == false) {
				session.Kill();
				killList.Add(session.Target);
			}
		}
		foreach(Combat target in killList) {
			sessionMap.Remove(target);
		}
	}
}

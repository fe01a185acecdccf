/*
 * Spawns a "WrongRallyPoint" indicator from the prefab pool at the given position, moved to the
 * world-UI depth, then starts its FadeThenKill.
 */
using UnityEngine;

public class WrongRallyPointManager : MonoBehaviour {
  private const string PREFAB_NAME = "WrongRallyPoint";
  [SerializeField] private PrefabManager pool;

	private void Awake() {
    Assertion.AssertNotNull(pool);
	}

  public void ShowWrongIndicator(Vector3 pos) {
    pos.z = Game.ZLayers.WORLD_UI;
    GameObject indicatorGameObject = pool.Request(PREFAB_NAME, pos, Quaternion.identity);
    FadeThenKill fadeThenKill = indicatorGameObject.GetComponent<FadeThenKill>();
    fadeThenKill.Init();
  }
}

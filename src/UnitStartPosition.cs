/*
 * Marker that moves the UnitManager onto its own position in Start, so units requested without a
 * position appear here; in the editor it draws a small wire sphere to show the spot.
 */
using UnityEngine;

public class UnitStartPosition : MonoBehaviour {
  private void Start() {
    UnitManager unitManager = Utils.GetComponent<UnitManager>("UnitManager");
    unitManager.transform.position = transform.position;
  }

  private void OnDrawGizmos() {
    Gizmos.DrawWireSphere(transform.position, 0.025f);
  }
}

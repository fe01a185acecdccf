// Stand-in for the NGUI widgets the game uses: a sprite that keeps its alpha, a grid used for its transform, and the
// event camera that sends OnClick to the widget clicked.
using UnityEngine;

public class UISprite : MonoBehaviour {
    public float alpha = 1;
}

public class UIGrid : MonoBehaviour {}

/// <summary>NGUI's event camera: a release over an active collider among its own widgets (its children) sends OnClick there.</summary>
public class UICamera : MonoBehaviour {
    private void Update() {
        if (!Input.GetMouseButtonUp(0)) {
            return;
        }
        Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        foreach (Collider widget in GetComponentsInChildren<Collider>()) {
            RaycastHit hit;
            if (widget.enabled && widget.Raycast(ray, out hit, 1000)) {
                foreach (MonoBehaviour script in widget.GetComponents<MonoBehaviour>()) {
                    EngineHost.Send(script, "OnClick");
                }
                return;
            }
        }
    }
}

using UnityEngine;

/// <summary>
///     Toggle activation of the gameObject if we run on web.
/// </summary>
public class ToggleActivateOnWeb : MonoBehaviour {
    [SerializeField] private bool activate;

    private void Awake() {
        if (Application.isWebPlayer) {
            gameObject.SetActive(activate);
        }
    }
}

using Common.Query;
using UnityEngine;

/// <summary>
///     Sets the position of the component from a queried transform.
/// </summary>
public class SetPositionFromQueriedTransform : MonoBehaviour {
    [SerializeField] private string queryId;

    /// <summary>
    /// Runs once in Awake, so the resolver for queryId must already be registered. Later moves of
    /// the queried transform are not followed.
    /// </summary>
    void Awake() {
        // Take the position of the queried object, slightly in front of it
        Transform queriedTransform = QuerySystem.Query<Transform>(queryId);
        Vector3 queriedPosition = queriedTransform.position;
        queriedPosition.z -= 0.5f;
        transform.position = queriedPosition;
    }
}

/*
 * Registers a resolver that answers the serialized query id with this object's cached transform,
 * so other components can look the transform up by that id. The query id must not be empty.
 */
using Common;
using Common.Query;
using UnityEngine;

/// <summary>
///     Transform query resolver.
/// </summary>
public class TransformQueryResolver : MonoBehaviour {
    [SerializeField] private string queryId;

    private Transform cachedTransform;

    void Awake() {
        Assertion.AssertNotEmpty(queryId);
        cachedTransform = transform;

        QuerySystem.RegisterResolver(
            queryId, 
            delegate(IQueryRequest request, IMutableQueryResult result) {
                result.Set(cachedTransform);
            }
        );
    }
}

/*
 * Makes the attached camera answerable through the query system under a serialized id. Awake
 * registers the resolver, and OnDestroy removes the same id.
 */
using Common;
using Common.Query;

using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(Camera))]
    public class CameraQueryResolver : MonoBehaviour
    {
        [SerializeField]
        private string queryId;

        private Camera cachedCamera;

        private void Awake()
        {
            Assertion.AssertNotEmpty(queryId);
            cachedCamera = GetComponent<Camera>();
            Assertion.AssertNotNull(cachedCamera);

            QuerySystem.RegisterResolver(queryId,
                (IQueryRequest request, IMutableQueryResult result) =>
                {
                    // The request is ignored, so every query under this id gets the same cached
                    // camera.
                    result.Set(cachedCamera);
                }
            );
        }

        private void OnDestroy()
        {
            QuerySystem.RemoveResolver(queryId);
        }
    }
}

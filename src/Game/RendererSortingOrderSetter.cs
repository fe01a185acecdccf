/*
 * On Awake, applies one sorting order to every Renderer on this object and its descendants,
 * recursing depth-first. Recursion stops at any child that has its own setter, so that child's
 * subtree keeps the order it assigns itself.
 */
using UnityEngine;

namespace Game {

	public class RendererSortingOrderSetter : MonoBehaviour {

		[SerializeField] private int sortingOrder;

		private void Awake() {
			SetSortOrderToHierarchy(this.transform);
		}

		private void SetSortOrderToHierarchy(Transform node) {
			SetSortOrder(node);
			for(int i = 0; i < node.childCount; i++) {
				Transform child = node.GetChild(i);
				RendererSortingOrderSetter setter = child.GetComponent<RendererSortingOrderSetter>();
				if(setter == null) {
					//Recurrence
					SetSortOrderToHierarchy(child);
				}
			}
		}

		private void SetSortOrder(Transform node) {
			Renderer[] renderers = node.GetComponents<Renderer>();
			for(int i = 0; i < renderers.Length; i++) {
				renderers[i].sortingOrder = this.sortingOrder;
			}
		}

	}
}

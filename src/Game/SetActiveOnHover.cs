/*
 * Switches sets of game objects on or off when the sibling HoverProcessor reports hover and
 * unhover. Awake registers both routines and applies the unhover set once, regardless of the
 * activated flag, so objects start in their unhovered state; while deactivated, hover events
 * change nothing.
 */
using System;
using UnityEngine;

namespace Game
{
	[RequireComponent(typeof(HoverProcessor))]
	public class SetActiveOnHover : MonoBehaviour
	{
		[Tooltip("Whether or not the component is active. Will not call the routines if this is false.")]
		[SerializeField]
		private bool activated = true;

		[SerializeField]
		private ActivateItem[] hoverItems;

		[SerializeField]
		private ActivateItem[] unhoverItems;

		private void Awake()
		{
			var hoverProcessor = this.GetComponent<HoverProcessor>();
			hoverProcessor.AddHoverRoutine(this.OnHover);
			hoverProcessor.AddUnhoverRoutine(this.Unhover);

			ApplyActivation(this.unhoverItems);
		}

		private void OnHover()
		{
			if (this.activated)
			{
				ApplyActivation(this.hoverItems);
			}
		}

		public void Unhover()
		{
			if (this.activated)
			{
				ApplyActivation(this.unhoverItems);
			}
		}

		/// <summary>
		/// Sets each target active or inactive to its stored flag, in array order; a null or empty
		/// array does nothing.
		/// </summary>
		private static void ApplyActivation(ActivateItem[] items)
		{
			if (items == null || items.Length == 0)
			{
				return;
			}

			for (var i = 0; i < items.Length; i++)
			{
				items[i].Target.SetActive(items[i].Active);
			}
		}

		public void Activate()
		{
			this.activated = true;
		}

		public void Deactivate()
		{
			this.activated = false;
		}

		[Serializable]
		public class ActivateItem
		{
			[SerializeField]
			private bool active;

			[SerializeField]
			private GameObject target;

			public bool Active
			{
				get
				{
					return this.active;
				}
			}

			public GameObject Target
			{
				get
				{
					return this.target;
				}
			}
		}
	}
}

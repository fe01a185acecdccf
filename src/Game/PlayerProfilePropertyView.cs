/*
 * Displays a property value in a tk2d text mesh and asserts in Awake that the key and mesh are
 * set. UpdateView commits each new text so the mesh is rebuilt.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

namespace Game {
	public class PlayerProfilePropertyView : View {
		[SerializeField]
		private string key;

		[SerializeField]
		private tk2dTextMesh textMesh;


		private void Awake() {
			Assertion.AssertNotEmpty(key);
            Assertion.AssertNotNull(textMesh);
		}




		public void UpdateView(string text) {
			textMesh.text = text;
			textMesh.Commit();
		}



			
		public string Key { get { return key; } }
	}
}

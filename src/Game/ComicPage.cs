/*
 * Bundles the comic sprite, text panel and text mesh of one page, set in the inspector, so the
 * page can be shown or hidden as a unit and each part reached for fading.
 */
using System;
using UnityEngine;

namespace Game {

[Serializable]
public class ComicPage {

	[SerializeField]
	private tk2dBaseSprite comicSprite;
	[SerializeField]
	private tk2dBaseSprite textPanelSprite;
	[SerializeField]
	private tk2dTextMesh textMesh;

	public tk2dBaseSprite ComicSprite { get { return comicSprite; } }
	public tk2dBaseSprite TextPanelSprite { get { return textPanelSprite; } }
	public tk2dTextMesh TextMesh { get { return textMesh; } }

	/// <summary>
	/// Only toggles the GameObjects; alpha is left as the last fade set it.
	/// </summary>
	public void Hide() {
		comicSprite.gameObject.SetActive(false);
		textPanelSprite.gameObject.SetActive(false);
		textMesh.gameObject.SetActive(false);
	}

	public void Show() {
		comicSprite.gameObject.SetActive(true);
		textPanelSprite.gameObject.SetActive(true);
		textMesh.gameObject.SetActive(true);
	}
}

}

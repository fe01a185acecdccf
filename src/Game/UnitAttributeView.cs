/*
 * Shows one unit attribute as an icon sprite and a text label, and hides or shows itself by
 * toggling its game object.
 */
using UnityEngine;

namespace Game
{
    public class UnitAttributeView : MonoBehaviour
    {
        [SerializeField] private tk2dBaseSprite iconSprite;
        [SerializeField] private tk2dTextMesh description;

        private void Awake()
        {
            Assertion.AssertNotNull(iconSprite);
            Assertion.AssertNotNull(description);
        }

        public void UpdateView(UnitAttributeData data)
        {
            iconSprite.SetSprite(data.IconSpriteId);
            // The label shows the display name, not the description. Commit is called after
            // setting the text so the text mesh picks up the change.
            description.text = data.DisplayName;
            description.Commit();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}

/*
 * On hover, posts an UpdateUnitUpgradeHoverInfo notification carrying this object's upgrade id.
 * UnitUpgradeHoverInfo handles that notification and shows the upgrade's name and description.
 */
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(HoverProcessor))]
    public class UpdateUnitUpgradeInfoOnHover : MonoBehaviour
    {
        [SerializeField]
        private string upgradeId;

        private void Awake()
        {
            // The id is required because the receiving handler looks it up in its upgrade table,
            // and an empty id would fail there.
            Assertion.AssertNotEmpty(upgradeId);

            HoverProcessor hover = GetComponent<HoverProcessor>();
            hover.AddHoverRoutine(OnHover);
        }

        private void OnHover()
        {
            Common.Notification.NotificationInstance instance = Common.Notification.NotificationSystem.GetInstance().Start("UpdateUnitUpgradeHoverInfo");
            instance.AddParameter("UpgradeId", upgradeId);

            Common.Notification.NotificationSystem.GetInstance().Post(instance);
        }
    }
}

/*
 * Shows one unit's stats for a chosen id and level on text labels. Each stat switches to its
 * upgraded value and tint when the player owns the matching upgrade. Setup waits a frame, then
 * fetches a UnitDetailsViewDataManager through the query system, and until that succeeds
 * UpdateView does nothing. A refresh queries the unit data and resolves each upgraded value. It
 * then fills building and rally ranges unless the unit is a crawler, and shows or hides attribute
 * slots by the unit's attribute count.
 */
using UnityEngine;
using System.Collections;
using Game.Unit;
using Game.Building;

namespace Game
{
    public class UnitStatsView : MonoBehaviour
    {
        private const float ATTACK_SPEED_PER_POINT = .1f;
        private static readonly Color NON_UPGRADED_COLOR = Common.ColorUtils.BLACK;
        private const string NOT_APPLICABLE = "-";

        /// <summary>
        /// Set in the inspector as the starting unit and level; UpdateView(string, int) overwrites
        /// both.
        /// </summary>
        [SerializeField]
        private string unitId;

        [SerializeField]
        private int level;

        [SerializeField]
        private tk2dTextMesh lifeLabel;

        [SerializeField]
        private tk2dTextMesh damageLabel;

        [SerializeField]
        private tk2dTextMesh buildingRangeLabel;

        [SerializeField]
        private tk2dTextMesh attackSpeedLabel;

        [SerializeField]
        private tk2dTextMesh moveSpeedLabel;

        [SerializeField]
        private tk2dTextMesh rallyRangeLabel;

        [SerializeField]
        private UnitAttributeView[] attributeViews;

        [SerializeField]
        private Color upgradedColor;

        private UnitDetailsViewDataManager dataManager;

        private void Awake()
        {
            Assertion.AssertNotNull(lifeLabel);
            Assertion.AssertNotNull(damageLabel);
            Assertion.AssertNotNull(buildingRangeLabel);
            Assertion.AssertNotNull(attackSpeedLabel);
            Assertion.AssertNotNull(moveSpeedLabel);
            Assertion.AssertNotNull(rallyRangeLabel);
            Assertion.Assert(attributeViews.Length > 0);

            StartCoroutine(Prepare());
        }

        private IEnumerator Prepare()
        {
            // Resuming on the next frame means the query is made only after the first frame's
            // Awake, OnEnable and Start calls have run.
            yield return null;

            dataManager = Common.Query.QuerySystem.Query<UnitDetailsViewDataManager>("GetUnitDetailsViewDataManager");
            Assertion.AssertNotNull(dataManager);

            UpdateView();
        }

        private void OnEnable()
        {
            // Deactivating the GameObject stops its coroutines, so a fetch that was cut short is
            // restarted here. Once the manager exists, enabling alone does not refresh the view.
            if (dataManager == null)
            {
                StartCoroutine(Prepare());
                return;
            }
        }

        public void UpdateView(string unitId, int level)
        {
            this.unitId = unitId;
            this.level = level;

            UpdateView();
        }

        public void UpdateView()
        {
            // Calls made before Prepare finishes are dropped; Prepare refreshes the view itself
            // once it has the manager.
            if (dataManager == null)
            {
                return;
            }

            UnitData unitData = null;
            Common.Query.IQueryRequest request = Common.Query.QuerySystem.Start("GetUnitData");
            request.AddParameter("UnitId", unitId);
            // Complete is given no request, so it finishes the one begun by Start just above.
            // Every query here follows that Start, AddParameter, Complete order.
            unitData = Common.Query.QuerySystem.Complete<UnitData>();
            UnitLevelData levelData = unitData.GetLevelData(level);

            int baseLife = levelData.Life;
            int upgradedLife = UnitUpgradesResolver.ResolveUpgradedLife(baseLife);
            UpdateStatView(unitId, baseLife, upgradedLife, "Lifegift", lifeLabel);

            int baseDamage = levelData.Damage;
            int upgradedDamage = UnitUpgradesResolver.ResolveUpgradedDamage(baseDamage);
            UpdateStatView(unitId, baseDamage, upgradedDamage, "Empower", damageLabel);

            // Base and upgraded attack rates go through the same point conversion, so the two
            // numbers can be compared.
            int baseAttackSpeed = ConvertAttackSpeedToPoint(levelData.AttackRate);
            int upgradedAttackSpeed = ConvertAttackSpeedToPoint(UnitUpgradesResolver.ResolveUpgradedAttackRate(levelData.AttackRate));
            UpdateStatView(unitId, baseAttackSpeed, upgradedAttackSpeed, "Finesse", attackSpeedLabel);

            int baseMoveSpeed = levelData.Speed;
            int upgradedMoveSpeed = UnitUpgradesResolver.ResolveUpgradedMovespeed(baseMoveSpeed);

            UpdateStatView(unitId, baseMoveSpeed, upgradedMoveSpeed, "Haste", moveSpeedLabel);

            UpdateRangeStats(unitData, level);

            PopulateAttributes(unitData);
        }

        /// <summary>
        /// Divides by 0.1 and rounds up to a whole point. For example, a rate of 0.25 gives 2.5 and
        /// is shown as 3.
        /// </summary>
        private static int ConvertAttackSpeedToPoint(float attackSpeed)
        {
            return Mathf.CeilToInt(attackSpeed / ATTACK_SPEED_PER_POINT);
        }

        /// <summary>
        /// Asks whether this unit owns the named upgrade. If so, the upgraded value is shown in
        /// upgradedColor; otherwise the base value is shown in black. Both branches set the color,
        /// so a reused label never keeps an old tint.
        /// </summary>
        private void UpdateStatView(string unitId, int baseValue, int upgradedValue, string upgradeId, tk2dTextMesh label)
        {
            Common.Query.IQueryRequest request = Common.Query.QuerySystem.Start("HasUnitUpgradeQ");
            request.AddParameter("UnitId", unitId);
            request.AddParameter("UnitUpgradeId", upgradeId);
            bool upgraded = Common.Query.QuerySystem.Complete<bool>();

            int valueToDisplay = baseValue;

            if (upgraded)
            {
                valueToDisplay = upgradedValue;
                label.color = upgradedColor;
            }
            else
            {
                label.color = NON_UPGRADED_COLOR;
            }

            label.SetText(valueToDisplay.ToString());
        }

        private void UpdateRangeStats(UnitData unitData, int level)
        {
            if (unitData.IsCrawler())
            {
                // reset the text in case this display is being recycled
                buildingRangeLabel.text = NOT_APPLICABLE;
                buildingRangeLabel.Commit();

                rallyRangeLabel.text = NOT_APPLICABLE;
                rallyRangeLabel.Commit();

                return;
            }

            // Units that are not crawlers are looked up as buildings by the unit's Name, and the
            // building's data at the same level supplies the vision range.
            Common.Query.IQueryRequest request = Common.Query.QuerySystem.Start("GetBuildingDataByUnitId");
            request.AddParameter("UnitId", unitData.Name);
            BuildingData buildingData = Common.Query.QuerySystem.Complete<BuildingData>();

            BuildingLevelData levelData = buildingData.GetLevelData(level);
            buildingRangeLabel.text = levelData.VisionRange.ToString();
            buildingRangeLabel.Commit();

            // global:: is needed because, inside namespace Game, Building would resolve to the
            // Game.Building namespace instead of this type.
            rallyRangeLabel.text = global::Building.ResolveRallyRange(buildingData, unitData, level).ToString();
            rallyRangeLabel.Commit();
        }
        
        private void PopulateAttributes(UnitData unitData)
        {
            for (int i = 0; i < attributeViews.Length; i++)
            {
                // Slots past the unit's attribute count are hidden. With 2 attributes and 4 slots,
                // slots 0 and 1 are filled and slots 2 and 3 are hidden; attributes beyond the
                // slot count are never shown.
                if (i >= unitData.AttributeCount)
                {
                    attributeViews[i].Hide();
                    continue;
                }

                string id = unitData.GetAttributeAt(i);
                UnitAttributeData data = dataManager.GetUnitAttributeData(id);
                attributeViews[i].UpdateView(data);
                attributeViews[i].Show();
            }
        }
    }
}

/*
 * Fills the unit details panel for a unit id and level. It queries the unit's data, then sets the
 * name, the background and shadow from the view data manager, the warrior or crawler sprite, the
 * description, four stat labels, two range labels and the attribute slots. Each stat shows either
 * its base value or its upgraded value, depending on whether the unit has the matching upgrade,
 * and the label colour changes with it. Callers fill the panel with UpdateUnitDetails and then
 * call Show.
 */
using Common.Query;
using Game;
using Game.Unit;
using UnityEngine;

public class UnitDetailsView : MonoBehaviour {
    private const string NOT_APPLICABLE = "-";
    /// <summary>
    /// An attack rate becomes points by dividing by this value and rounding up. For example, a rate
    /// of 0.25 gives 2.5, which rounds up to 3 points.
    /// </summary>
    private const float ATTACK_SPEED_PER_POINT = 0.1f;
    private static readonly Color UPGRADED_COLOR = Common.ColorUtils.NewColor(0, 128, 1, 255);
    private static readonly Color NON_UPGRADED_COLOR = Common.ColorUtils.BLACK;

    [SerializeField] private Game.UnitDetailsViewDataManager dataManager;
    [SerializeField] private tk2dTextMesh unitName;
    [SerializeField] private tk2dBaseSprite selectedBackgroundSprite;
    [SerializeField] private tk2dBaseSprite warriorSprite;
    [SerializeField] private tk2dBaseSprite crawlerSprite;
    [SerializeField] private tk2dBaseSprite shadowSprite;
    [SerializeField] private tk2dTextMesh description;
    [SerializeField] private tk2dTextMesh lifeLabel;
    [SerializeField] private tk2dTextMesh damageLabel;
    [SerializeField] private tk2dTextMesh buildingRangeLabel;
    [SerializeField] private tk2dTextMesh attackSpeedLabel;
    [SerializeField] private tk2dTextMesh moveSpeedLabel;
    [SerializeField] private tk2dTextMesh rallyRangeLabel;
    [SerializeField] private Game.UnitAttributeView[] attributeViews;

    private void Awake() {
        Assertion.AssertNotNull(dataManager);
        Assertion.AssertNotNull(unitName);
        Assertion.AssertNotNull(selectedBackgroundSprite);
        Assertion.AssertNotNull(warriorSprite);
        Assertion.AssertNotNull(crawlerSprite);
        Assertion.AssertNotNull(shadowSprite);
        Assertion.AssertNotNull(description);
        Assertion.AssertNotNull(lifeLabel);
        Assertion.AssertNotNull(damageLabel);
        Assertion.AssertNotNull(buildingRangeLabel);
        Assertion.AssertNotNull(attackSpeedLabel);
        Assertion.AssertNotNull(moveSpeedLabel);
        Assertion.AssertNotNull(rallyRangeLabel);
        Assertion.Assert(attributeViews.Length > 0);
    }

    public void UpdateUnitDetails(string unitId, int level) {
        UnitData unitData = null;
        IQueryRequest request = QuerySystem.Start("GetUnitData");
        request.AddParameter("UnitId", unitId);
        unitData = QuerySystem.Complete<UnitData>();

        unitName.SetText(ResolveUnitName(unitData, level));

        // View data is keyed by unit id; a missing entry fails the manager's assertion.
        Game.UnitDetailsViewData viewData = dataManager.GetUnitDetailsViewData(unitId);
        UpdateSelectedBackground(viewData);
        UpdateShadow(viewData);
        UpdateSelectedSprite(unitData);

        description.SetText(unitData.Description);

        UnitLevelData unitLevel = unitData.GetLevelData(level);

        int life = unitLevel.Life;
        // The upgraded value is always computed, but UpdateStatView only shows it when the unit
        // owns the named upgrade.
        int upgradedLife = Game.UnitUpgradesResolver.ResolveUpgradedLife(life);
        UpdateStatView(unitId, life, upgradedLife, "Lifegift", lifeLabel);

        int damage = unitLevel.Damage;
        int upgradedDamage = Game.UnitUpgradesResolver.ResolveUpgradedDamage(damage);
        UpdateStatView(unitId, damage, upgradedDamage, "Empower", damageLabel);

        int attackRate = ConvertAttackSpeedToPoint(unitLevel.AttackRate);
        // Both the base rate and the upgraded rate are converted to points, so the label shows
        // them on the same scale.
        int upgradedAttackRate = ConvertAttackSpeedToPoint(Game.UnitUpgradesResolver.ResolveUpgradedAttackRate(unitLevel.AttackRate));
        UpdateStatView(unitId, attackRate, upgradedAttackRate, "Finesse", attackSpeedLabel);

        int moveSpeed = unitLevel.Speed;
        int upgradedMoveSpeed = Game.UnitUpgradesResolver.ResolveUpgradedMovespeed(moveSpeed);
        UpdateStatView(unitId, moveSpeed, upgradedMoveSpeed, "Haste", moveSpeedLabel);

        UpdateRangeStats(unitData, level);

        PopulateAttributes(unitData);
    }

    private void UpdateSelectedBackground(Game.UnitDetailsViewData viewData) {
        selectedBackgroundSprite.SetSprite(viewData.SelectedBackgroundSprite);
    }

    private void UpdateShadow(Game.UnitDetailsViewData viewData) {
        if (viewData.ShowShadow) {
            shadowSprite.SetSprite(viewData.ShadowSprite);
            shadowSprite.gameObject.SetActive(true);
        } else {
            shadowSprite.gameObject.SetActive(false);
        }
    }

    private void UpdateSelectedSprite(UnitData unitData) {
        // Exactly one of the two sprites stays active, and only that one gets the unit's sprite
        // id.
        tk2dBaseSprite selectedSprite = warriorSprite;
        if (unitData.IsCrawler()) {
            selectedSprite = crawlerSprite;
        }
        warriorSprite.gameObject.SetActive(selectedSprite == warriorSprite);
        crawlerSprite.gameObject.SetActive(selectedSprite == crawlerSprite);

        selectedSprite.SetSprite(unitData.SpriteId);
    }

    private void UpdateRangeStats(UnitData unitData, int level) {
        if (unitData.IsCrawler()) {
            // Crawlers have no building, so both range labels show "-".
            buildingRangeLabel.text = NOT_APPLICABLE;
            buildingRangeLabel.Commit();

            rallyRangeLabel.text = NOT_APPLICABLE;
            rallyRangeLabel.Commit();
        } else {
            IQueryRequest request = QuerySystem.Start("GetBuildingDataByUnitId");
            // The building is looked up with the unit's Name as the UnitId parameter, not with the
            // id passed to UpdateUnitDetails.
            request.AddParameter("UnitId", unitData.Name);
            Game.Building.BuildingData buildingData = QuerySystem.Complete<Game.Building.BuildingData>();

            Game.Building.BuildingLevelData buildingLevel = buildingData.GetLevelData(level);
            buildingRangeLabel.text = buildingLevel.VisionRange.ToString();
            buildingRangeLabel.Commit();

            rallyRangeLabel.text = Building.ResolveRallyRange(buildingData, unitData, level).ToString();
            rallyRangeLabel.Commit();
        }
    }

    private void UpdateStatView(string unitId, int baseValue, int upgradedValue, string upgradeId, tk2dTextMesh label) {
        // Asks whether this unit owns upgradeId. The answer picks both the shown value and the
        // colour, and Commit applies the text and colour to the mesh.
        IQueryRequest request = QuerySystem.Start("HasUnitUpgradeQ");
        request.AddParameter("UnitId", unitId);
        request.AddParameter("UnitUpgradeId", upgradeId);
        bool upgraded = QuerySystem.Complete<bool>();

        int viewValue = baseValue;
        if (upgraded) {
            viewValue = upgradedValue;
            label.color = UPGRADED_COLOR;
        } else {
            label.color = NON_UPGRADED_COLOR;
        }
        label.text = viewValue.ToString();
        label.Commit();
    }

    private void PopulateAttributes(UnitData unitData) {
        // Attribute slots past the unit's attribute count are hidden. For example, with 4 slots
        // and 2 attributes, slots 0 and 1 are filled and slots 2 and 3 are hidden; attributes
        // beyond the slot count are not shown.
        for (int i = 0; i < attributeViews.Length; i++) {
            if (i >= unitData.AttributeCount) {
                attributeViews[i].Hide();
            } else {
                string attributeId = unitData.GetAttributeAt(i);
                Game.UnitAttributeData attribute = dataManager.GetUnitAttributeData(attributeId);

                attributeViews[i].UpdateView(attribute);
                attributeViews[i].Show();
            }
        }
    }

    private static int ConvertAttackSpeedToPoint(float attackSpeed) {
        return Mathf.CeilToInt(attackSpeed / ATTACK_SPEED_PER_POINT);
    }

    public static string ResolveUnitName(UnitData unitData, int level) {
        // Crawlers show their name alone, and other units add a Roman numeral for levels 1 to 4.
        // Any other level leaves levelText null, which concatenates as empty, so the result is the
        // name followed by a space.
        if (unitData.IsCrawler()) {
            return unitData.DisplayName;
        }

        string unitName = unitData.DisplayName;
        string levelText = null;
        switch (level) {
            case 1:
                levelText = "I";
                break;
            case 2:
                levelText = "II";
                break;
            case 3:
                levelText = "III";
                break;
            case 4:
                levelText = "IV";
                break;
        }

        return unitName + " " + levelText;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show() {
        gameObject.SetActive(true);
    }
}

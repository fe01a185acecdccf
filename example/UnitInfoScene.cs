/*
 * Builds the unit info screen and its popup, starting with their modal input layers so that every
 * button and tooltip can name its layer. DataManager loads the XML data once, and the same manager
 * is handed to both details views, so the screen and the popup read the same data. The helpers
 * return the GameObject or component they create, which lets Build wire them into controllers: Tab
 * returns each tab's On child for the toggle group, Set and Selector lay out the selector grids,
 * and DetailsView and AttributeView build the labelled panels. Data fills plain data objects field
 * by field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The unit info ("defense camp") screen: defender and invader selectors, the details panel, the upgrade hover info
    /// and a stats tooltip; and the unit details popup that presents a newly unlocked warrior. The view data come from
    /// src/Resources/Data/UnitDetailsView.xml.
    /// </summary>
    public static class UnitInfoScene {
        /// <summary>
        /// The screen's buttons, tabs, selectors and tooltips all register on this layer.
        /// </summary>
        public const string INPUT_LAYER = "UnitInfoInputLayer";
        /// <summary>
        /// The popup's prompt and its panel button use this separate layer.
        /// </summary>
        public const string POPUP_INPUT_LAYER = "UnitDetailsPopupInputLayer";

        public static void Build(SceneBuilder scene) {
            GameObject layers = scene.Root("UnitInfoInputLayers");
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child(INPUT_LAYER, layers), "modal", true);
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child(POPUP_INPUT_LAYER, layers), "modal", true);
            UnitDetailsViewDataManager data = DataManager(scene.Root("UnitDetailsViewDataManager"));

            GameObject root = scene.Root("UnitInfo");
            GameObject view = SceneBuilder.Child("View", root);
            // The two tabs sit at x -0.6 and 0 on the row at y 1.8, the same row as the close
            // button at x 1.1.
            GameObject defendersOn = Tab("DefendersTab", view, -0.6f, "ShowDefenders");
            GameObject invadersOn = Tab("InvadersTab", view, 0, "ShowInvaders");
            ScreensScene.Post(ScreensScene.Button("CloseButton", view, 1.1f, 1.8f, INPUT_LAYER), "CloseUnitInfo");

            GameObject defenders = SceneBuilder.Child("DefendersContent", view);
            // Each set is one defender row. Its y values are 1.2, 0.8 and 0.4, stepping down by
            // 0.4, and Set gives each row four level selectors.
            DefenderSelectionSet[] sets = {
                Set(defenders, "SilverKnightBuilding", "SilverKnight", 1.2f), Set(defenders, "DarkKnightBuilding", "DarkKnight", 0.8f),
                Set(defenders, "BloodKnightBuilding", "BloodKnight", 0.4f) };
            SceneBuilder.Add<DefenderUnitDetailsController>(defenders, "selectionSets", sets);
            UnitDetailsSelectorHighlight defenderHighlight = SceneBuilder.Add<UnitDetailsSelectorHighlight>(SceneBuilder.Child("DefenderHighlight", defenders));

            GameObject invaders = SceneBuilder.Child("InvadersContent", view);
            string[] crawlers = { "Critter", "Runner", "Roach" };
            // Every crawler selector is level 1. The x position comes from the index: -1, -0.6 and
            // -0.2 for Critter, Runner and Roach, all at y 1.2.
            UnitDetailsSelector[] crawlerSelectors = crawlers.Select((id, i) => Selector(invaders, id, 1, -1 + 0.4f * i, 1.2f)).ToArray();
            SceneBuilder.Add<CrawlerUnitDetailsController>(invaders, "selectors", crawlerSelectors);
            UnitDetailsSelectorHighlight invaderHighlight = SceneBuilder.Add<UnitDetailsSelectorHighlight>(SceneBuilder.Child("InvaderHighlight", invaders),
                "defaultSelectedUnitId", "Critter");

            UnitDetailsView details = DetailsView(SceneBuilder.Child("Details", view), data);
            SceneBuilder.Add<Game.ToggleGroup>(view, "toggles", new[] { defendersOn, invadersOn });
            // Both detail controllers and the toggle group are fetched back with GetComponent, so
            // they must be added above this call.
            SceneBuilder.Add<UnitInfoController>(root, "inputLayerName", INPUT_LAYER, "view", view, "defendersContent", defenders,
                "invadersContent", invaders, "detailsView", details, "defenderDetailsController", defenders.GetComponent<DefenderUnitDetailsController>(),
                "crawlerDetailsController", invaders.GetComponent<CrawlerUnitDetailsController>(), "toggleGroup", view.GetComponent<Game.ToggleGroup>(),
                "defenderSelectorHighlight", defenderHighlight, "invaderSelectorHighlight", invaderHighlight);
            UpgradeHoverInfo(SceneBuilder.Child("Upgrades", view));
            // Find relies on Set having named the picture child after the unit id. If no such
            // child exists, Find returns null.
            StatsTooltip(view, defenders.transform.Find("SilverKnight").gameObject, "SilverKnight");

            GameObject popup = scene.Root("UnitDetailsPopup");
            GameObject popupView = SceneBuilder.Child("View", popup);
            // The popup opens on OpenNewWarrior and closes on CloseNewWarrior.
            ModalPrompt prompt = SceneBuilder.Add<ModalPrompt>(popup, "inputLayerName", POPUP_INPUT_LAYER, "view", popupView,
                "openNotifications", new[] { "OpenNewWarrior" }, "closeNotifications", new[] { "CloseNewWarrior" });
            GameObject panel = ScreensScene.Button("Panel", popupView, 0, 0, POPUP_INPUT_LAYER);
            // The panel's collider is widened to 2 by 3 so that it covers the popup's body.
            panel.GetComponent<BoxCollider>().size = new Vector3(2, 3, 1);
            // Touching outside the panel posts the same notification the prompt closes on, so the
            // popup closes.
            SceneBuilder.Add<PostNotificationsOnTouchOutside>(panel, "notificationsToPost", new[] { "CloseNewWarrior" });
            // The popup gets its own details view, separate from the screen's, built on the same
            // data manager.
            SceneBuilder.Add<UnitDetailsPopup>(popup, "titleLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Title", popupView)),
                "detailsView", DetailsView(SceneBuilder.Child("Details", popupView), data), "modalPrompt", prompt);
        }

        static UnitDetailsViewDataManager DataManager(GameObject go) {
            // Loads the TextAsset at Data/UnitDetailsView from Resources and parses its text as
            // one XML element.
            XElement xml = XElement.Parse(((TextAsset)Resources.Load("Data/UnitDetailsView", typeof(TextAsset))).text);
            // A string cast of a missing XAttribute yields null, so absent attributes become null
            // fields. The XML's iconSprite attribute fills the iconSpriteId field.
            UnitAttributeData[] attributes = xml.Elements("Attribute").Select(e => Data(new UnitAttributeData(),
                "id", (string)e.Attribute("id"), "displayName", (string)e.Attribute("displayName"),
                "iconSpriteId", (string)e.Attribute("iconSprite"), "description", (string)e.Attribute("description"))).ToArray();
            // showShadow is true exactly when a shadow attribute is present, and that same
            // attribute supplies shadowSprite.
            UnitDetailsViewData[] units = xml.Elements("Unit").Select(e => Data(new UnitDetailsViewData(),
                "unitId", (string)e.Attribute("id"), "selectedBackgroundSprite", (string)e.Attribute("selectedBackground"),
                "showShadow", e.Attribute("shadow") != null, "shadowSprite", (string)e.Attribute("shadow"))).ToArray();
            return SceneBuilder.Add<UnitDetailsViewDataManager>(go, "unitAttributeDataList", attributes, "unitDataList", units);
        }

        /// <summary>
        /// fields alternates a field name with its value. An odd count makes fields[i + 1] go out
        /// of range on the last name.
        /// </summary>
        static T Data<T>(T data, params object[] fields) {
            for (int i = 0; i < fields.Length; i += 2) {
                EngineHost.SetField(data, (string)fields[i], fields[i + 1]);
            }
            return data;
        }

        static GameObject Tab(string name, GameObject view, float x, string notification) {
            // Tabs share the close button's row and input layer.
            GameObject tab = ScreensScene.Post(ScreensScene.Button(name, view, x, 1.8f, INPUT_LAYER), notification);
            // Build hands these On children to the ToggleGroup, not the tab buttons themselves.
            return SceneBuilder.Child("On", tab);
        }

        static DefenderSelectionSet Set(GameObject parent, string buildingId, string unitId, float y) {
            // The unit's picture sits at x -1.15. Its level 1 to 4 selectors get x -1.2 + 0.4 *
            // level, which is -0.8, -0.4, 0 and 0.4, all on the row's y.
            return Data(new DefenderSelectionSet(), "buildingId", buildingId, "unitSprite", ScreensScene.Sprite(ScreensScene.Place(SceneBuilder.Child(unitId, parent), -1.15f, y, 0), unitId),
                "selectors", Enumerable.Range(1, 4).Select(level => Selector(parent, unitId, level, -1.2f + 0.4f * level, y)).ToArray());
        }

        static UnitDetailsSelector Selector(GameObject parent, string unitId, int level, float x, float y) {
            // The button is named by unit id plus level, for example SilverKnight2 or Critter1,
            // which keeps the names unique within a parent.
            GameObject go = ScreensScene.Button(unitId + level, parent, x, y, INPUT_LAYER);
            // Each selector has its own Lock sprite child, which is passed to the selector as
            // lockSprite.
            GameObject lockSprite = ScreensScene.Sprite(SceneBuilder.Child("Lock", go), "Lock").gameObject;
            return SceneBuilder.Add<UnitDetailsSelector>(go, "unitId", unitId, "level", level, "lockSprite", lockSprite.GetComponent<tk2dSprite>());
        }

        static UnitDetailsView DetailsView(GameObject go, UnitDetailsViewDataManager data) {
            // Collects the name and value list for UnitDetailsView: the data manager, four sprite
            // children created with an empty sprite id, eight text labels and the attribute views.
            List<object> fields = new List<object> { "dataManager", data };
            foreach (string sprite in new[] { "selectedBackgroundSprite", "warriorSprite", "crawlerSprite", "shadowSprite" }) {
                fields.Add(sprite);
                fields.Add(ScreensScene.Sprite(SceneBuilder.Child(sprite, go), ""));
            }
            foreach (string label in new[] { "unitName", "description", "lifeLabel", "damageLabel", "buildingRangeLabel", "attackSpeedLabel", "moveSpeedLabel", "rallyRangeLabel" }) {
                fields.Add(label);
                fields.Add(SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child(label, go)));
            }
            fields.Add("attributeViews");
            // attributeViews holds a single view.
            fields.Add(new[] { AttributeView(go) });
            return SceneBuilder.Add<UnitDetailsView>(go, fields.ToArray());
        }

        static UnitAttributeView AttributeView(GameObject parent) {
            GameObject go = SceneBuilder.Child("Attribute", parent);
            // The icon sprite sits on the attribute object itself, and the text label sits on its
            // Text child.
            return SceneBuilder.Add<UnitAttributeView>(go, "iconSprite", ScreensScene.Sprite(go, ""),
                "description", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Text", go)));
        }

        /// <summary>Hovering a defender's picture shows its level 1 stats, bought upgrades included.</summary>
        static void StatsTooltip(GameObject parent, GameObject target, string unitId) {
            // Gives the picture a 0.3 by 0.3 collider to hover over.
            SceneBuilder.Add<BoxCollider>(target).size = new Vector3(0.3f, 0.3f, 1);
            GameObject panel = SceneBuilder.Child(unitId + "Stats", parent);
            // The level is fixed at 1, and upgraded values use green.
            List<object> fields = new List<object> { "unitId", unitId, "level", 1, "upgradedColor", Color.green, "attributeViews", new[] { AttributeView(panel) } };
            foreach (string label in new[] { "lifeLabel", "damageLabel", "buildingRangeLabel", "attackSpeedLabel", "moveSpeedLabel", "rallyRangeLabel" }) {
                fields.Add(label);
                fields.Add(SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child(label, panel)));
            }
            UnitStatsView stats = SceneBuilder.Add<UnitStatsView>(panel, fields.ToArray());
            // The hover component goes on the object that Tooltip returns for this target and
            // panel.
            SceneBuilder.Add<UpdateUnitStatsViewOnHover>(ScreensScene.Tooltip(target, panel, INPUT_LAYER), "view", stats);
        }

        /// <summary>The unit upgrades' icons: hovering one shows its name and description.</summary>
        static void UpgradeHoverInfo(GameObject parent) {
            string[] upgrades = { "Lifegift", "Empower", "Haste", "Finesse" };
            GameObject panel = SceneBuilder.Child("UpgradeHoverInfo", parent);
            // The shared panel starts hidden.
            panel.SetActive(false);
            // Each description is built from the upgrade id, so "Haste" gets "Haste makes new
            // defenders stronger."
            SceneBuilder.Add<UnitUpgradeHoverInfo>(panel, "unitUpgradeData", upgrades.Select(id => Data(new GenericUnitUpgradeData(), "id", id,
                "description", id + " makes new defenders stronger.")).ToArray(),
                "upgradeNameLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Name", panel)),
                "descriptionLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Description", panel)));
            for (int i = 0; i < upgrades.Length; ++i) {
                // The icons form a row at y -1.7, with x at -0.9, -0.3, 0.3 and 0.9.
                GameObject icon = ScreensScene.Place(SceneBuilder.Child(upgrades[i] + "Icon", parent), -0.9f + 0.6f * i, -1.7f, 0);
                SceneBuilder.Add<BoxCollider>(icon).size = new Vector3(0.3f, 0.3f, 1);
                // All four icons show the same panel, and each hover object carries its own
                // upgrade id.
                GameObject hover = ScreensScene.Tooltip(icon, panel, INPUT_LAYER);
                SceneBuilder.Add<UpdateUnitUpgradeInfoOnHover>(hover, "upgradeId", upgrades[i]);
            }
        }
    }
}

/*
 * Records which units have which upgrades: for each upgrade name it keeps a list of unit ids. The
 * lists are filled from "Lifegift", "Empower", "Haste" and "Finesse" notifications and read
 * through the "HasUnitUpgradeQ" query that Unit.QueryUpgrades issues. The four lists are created
 * in Awake before the resolver and handler are registered, so those names always have a key.
 * Entries are only ever added.
 */
using System;
using System.Collections.Generic;
using Common.Utils;
using Common.Notification;
using Common.Query;

public class UnitUpgradesManager : UnityEngine.MonoBehaviour,
                                   NotificationHandler {
  /// <summary>
  /// Keyed by upgrade name; each list holds the unit ids, meaning UnitData names, that have that
  /// upgrade.
  /// </summary>
  private Dictionary<string, SimpleList<string>> upgradesMap;

  private void Awake() {
    upgradesMap = new Dictionary<string, SimpleList<string>>();
    upgradesMap["Lifegift"] = new SimpleList<string>();
    upgradesMap["Empower"] = new SimpleList<string>();
    upgradesMap["Haste"] = new SimpleList<string>();
    upgradesMap["Finesse"] = new SimpleList<string>();

    RegisterQueryResolvers();

    NotificationSystem.GetInstance().AddHandler(this);
  }
  
  private void OnDestroy() {
    NotificationSystem.GetInstance().RemoveHandler(this);
    RemoveQueryResolvers();
  }
  
  private void RegisterQueryResolvers() {
    QuerySystem.RegisterResolver("HasUnitUpgradeQ",
      delegate (IQueryRequest request, IMutableQueryResult result) {
        string unitUpgradeId = request.GetParameter<string>("UnitUpgradeId");
        // Only the four names created in Awake pass; any other upgrade id fails the assertion.
        Assertion.Assert(upgradesMap.ContainsKey(unitUpgradeId));
      
        string unitId        = request.GetParameter<string>("UnitId");
        result.Set(upgradesMap[unitUpgradeId].Contains(unitId));
      }
    );
  }

  private void RemoveQueryResolvers() {
    QuerySystem.RemoveResolver("HasUnitUpgradeQ");
  }

  public string GetNotificationHandlerId() {
    return "UnitUpgradesManager";
  }

  public void HandleNotification(Notification notification) {
    string id = notification.GetId();

    switch(id) {
      // The notification id doubles as the upgrade name, so one method handles all four cases.
      case "Lifegift": AddUnitUpgrade(notification); break;
      case "Empower": AddUnitUpgrade(notification); break;
      case "Haste": AddUnitUpgrade(notification); break;
      case "Finesse": AddUnitUpgrade(notification); break;
    }
  }

  private void AddUnitUpgrade(Notification notification) {
    string name = notification.GetId();
    Assertion.Assert(upgradesMap.ContainsKey(name));

    string unitId = notification.GetParameter<string>("UnitId");
    SimpleList<string> unitUpgradeList = upgradesMap[name];
    // Giving a unit the same upgrade twice fails this assertion; if execution continues, the id is
    // added again, and Contains still answers true.
    Assertion.Assert(!unitUpgradeList.Contains(unitId));
    unitUpgradeList.Add(unitId);
  }
}

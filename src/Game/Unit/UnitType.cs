/*
 * Closed set of five unit kinds, kept as shared instances, each tied to a text that appears in the
 * XML. UnitManager also uses that text as the key for choosing the unit prefab. Convert maps the
 * text back to the matching instance.
 */
using System;

namespace Game.Unit {
	public class UnitType {
	  public static readonly UnitType MELEE             = new UnitType("Melee");
	  public static readonly UnitType RANGED            = new UnitType("Ranged");
	  public static readonly UnitType CRAWLER           = new UnitType("Crawler");
	  public static readonly UnitType FLYING_CRAWLER    = new UnitType("FlyingCrawler");
    public static readonly UnitType MELEE_RANGED_CRAWLER = new UnitType("MeleeRangedCrawler");

	  /// <summary>
	  /// Checks each instance in turn with case-sensitive comparison; for example "FlyingCrawler"
	  /// yields FLYING_CRAWLER. Unmatched text, including null, fails the assertion and returns
	  /// null if execution continues.
	  /// </summary>
	  public static UnitType Convert(string unitTypeString) {
      if(MELEE.textRepresentation.Equals(unitTypeString)) {
        return MELEE;
      } else if(RANGED.textRepresentation.Equals(unitTypeString)) {
        return RANGED;
      } else if(CRAWLER.textRepresentation.Equals(unitTypeString)) {
        return CRAWLER;
      } else if(FLYING_CRAWLER.textRepresentation.Equals(unitTypeString)) {
        return FLYING_CRAWLER;
      } else if(MELEE_RANGED_CRAWLER.textRepresentation.Equals(unitTypeString)) {
        return MELEE_RANGED_CRAWLER;
      }

      Assertion.Assert(false, "Can't identify the specified unit type string: " +
                       unitTypeString);
      return null;
	  }

    private readonly string textRepresentation;

    /// <summary>
    /// Private, so only the five static instances exist, which is what lets reference comparison
    /// identify a type.
    /// </summary>
    private UnitType(string textRepresentation) {
      this.textRepresentation = textRepresentation;
    }

    public string TextRepresentation {
      get { return textRepresentation; }
    }
	}
}

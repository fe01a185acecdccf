/*
 * Closed set of four unit sizes, kept as shared instances behind a private constructor and mapped
 * from the XML size text by Convert. Because every UnitSize comes from these fields, two sizes can
 * be compared by reference.
 */
using System;
using Common.Utils;

namespace Game.Unit {
  public class UnitSize {
    public static readonly UnitSize SMALL = new UnitSize("Small");
    public static readonly UnitSize MEDIUM = new UnitSize("Medium");
    public static readonly UnitSize LARGE = new UnitSize("Large");
    public static readonly UnitSize MONSTROUS = new UnitSize("Monstrous");

    private readonly string textRepresentation;

    private UnitSize(string textRepresentation) {
      this.textRepresentation = textRepresentation;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "Large" yields LARGE, while "large" or null matches
    /// nothing, fails the assertion and, if execution continues, returns null.
    /// </summary>
    public static UnitSize Convert(string text) {
      if(SMALL.textRepresentation.Equals(text)) {
        return SMALL;
      } else if(MEDIUM.textRepresentation.Equals(text)) {
        return MEDIUM;
      } else if(LARGE.textRepresentation.Equals(text)) {
        return LARGE;
      } else if(MONSTROUS.textRepresentation.Equals(text)) {
        return MONSTROUS;
      }
      
      Assertion.Assert(false, "Can't find value for " + text);

      return null;
    }
    
    public string TextRepresentation {
      get { return textRepresentation; }
    }
  }
}

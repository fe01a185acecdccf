/*
 * Builds a read-only description of one unit kind from a Unit XML node. The constructor first
 * reads the node's own attributes: type, damage kind, size, notifications and value. It then walks
 * the child nodes, collecting Level entries in order, Attribute names, and the Display entry's
 * name, sprite and description. Optional attributes fall back to defaults when absent: one point
 * of player life damage, the death VFX shown, and null notifications. Game code reads everything
 * through getters, and level data is looked up by a one-based level number.
 */
using System;
using Velrivex.Xml;
using Common.Utils;

namespace Game.Unit {
	public class UnitData {
    private const string LEVEL_TAG     = "Level";
    private const string DISPLAY_TAG   = "Display";
    private const string ATTRIBUTE_TAG = "Attribute";
    /// <summary>
    /// Quote entity that may remain in description text; it is turned back into a plain double
    /// quote when the Display node is read.
    /// </summary>
    private const string XML_QUOTATION = "&quot;";
    
    private const string NOTIFICATION_ON_RANGED_ATTACK = "notificationOnRangedAttack";
    private const string PLAYER_LIFE_DAMAGE = "playerLifeDamage";
    private const string SHOW_DIE_VFX       = "showDieVfx";
    private const string NOTIFICATION_ON_DEATH     = "notificationOnDeath";
    private const string NOTIFICATION_ON_CRITICAL  = "notificationOnCritical";
    private const string SIZE               = "size";
    private const string PRELOAD_PER_RATE   = "preloadPerRate";

    private readonly string name;
    private readonly string typeAsString;
	  private readonly UnitType type;
    private readonly DealDamageType dealDamageType;
    private readonly string notificationOnAttack;
    private readonly string notificationOnRangedAttack;
    private readonly string notificationOnCritical;
    private readonly int weightValue;
    private readonly UnitSize size;
    private readonly int preloadPerRate;

    private readonly int playerLifeDamage;
    private readonly bool showDieVfx;
    private readonly string notificationOnDeath;

    private readonly string displayName;
    private readonly string description;

    private readonly string spriteId;

    /// <summary>
    /// Filled in the document order of the Level children, so the first Level node becomes level 1
    /// for GetLevelData.
    /// </summary>
    private SimpleList<UnitLevelData> levelList;
    private SimpleList<string>        attributeList;
    
    public UnitData(AgXmlNode node) {
      name = node.GetAttribute("name");
      
      typeAsString = node.GetAttribute("type");
      // For text that matches no known type, Convert asserts and, if execution continues, returns
      // null, while typeAsString still keeps the raw text.
      type = UnitType.Convert(typeAsString);
      
      dealDamageType = Game
        .Unit
        .DealDamageType
          .Convert(node.GetAttribute("dealDamage"));
      
      notificationOnAttack = node.GetAttribute("notificationOnAttack");

      // When the attribute is absent the field keeps its default of null.
      if(node.HasAttribute(NOTIFICATION_ON_RANGED_ATTACK)) {
        notificationOnRangedAttack = node.GetAttribute(
          NOTIFICATION_ON_RANGED_ATTACK);
      }
      
      /*
       * Size.
       */
      size = UnitSize.Convert(node.GetAttribute(SIZE));
      
      /*
       * Preload rate.
       */
       if(node.ContainsAttribute(PRELOAD_PER_RATE)) {
         // Stays 0 when the node has no preload attribute.
         preloadPerRate = node.GetAttributeAsInt(PRELOAD_PER_RATE);
       }

      /*
       * Player life damage.
       */
      playerLifeDamage = 1;
      // Overrides the default of 1 only when the node carries the attribute.
      if(node.HasAttribute(PLAYER_LIFE_DAMAGE)) {
        playerLifeDamage = node.GetAttributeAsInt(PLAYER_LIFE_DAMAGE);
      }

      /*
       * Die VFX.
       */
      showDieVfx = true;
      // The death VFX stays on unless the node explicitly sets showDieVfx.
      if(node.HasAttribute(SHOW_DIE_VFX)) {
        showDieVfx = node.GetAttributeAsBool(SHOW_DIE_VFX);
      }

      /*
       * Death notification
       */
      notificationOnDeath = null;
      // Null means no death notification; Unit.Die checks for null or empty before posting one.
      if(node.HasAttribute(NOTIFICATION_ON_DEATH)) {
        notificationOnDeath = node.GetAttribute(NOTIFICATION_ON_DEATH);
      }

      /*
       * Critical notification.
       */
      if(node.HasAttribute(NOTIFICATION_ON_CRITICAL)) {
        notificationOnCritical = node.GetAttribute(NOTIFICATION_ON_CRITICAL);
      }
      
      // Read without a presence check, so every Unit node is expected to carry "value".
      weightValue = node.GetAttributeAsInt("value");
      
      levelList     = new SimpleList<UnitLevelData>();
      attributeList = new SimpleList<string>();

      // The three tag constants differ, so each child matches at most one branch, and other tags
      // are ignored.
      foreach(AgXmlNode childNode in node.Children) {
        /*
         * Level data.
         */
        if(LEVEL_TAG.Equals(childNode.TagName)) {
          UnitLevelData data = new UnitLevelData(childNode);
          levelList.Add(data);
        }

        /*
         * Display data.
         */
        if(DISPLAY_TAG.Equals(childNode.TagName)) {
          // Each Display child overwrites these fields, so with several the last one wins; with
          // none, displayName, spriteId and description stay null.
          displayName = childNode.GetAttribute("name");
          spriteId = childNode.GetAttribute("sprite");
          description = childNode.GetAttribute(
            "description").Replace(XML_QUOTATION,"\"");
        }
        
        /*
         * Attribute.
         */
        if(ATTRIBUTE_TAG.Equals(childNode.TagName)) {
          string attribute = childNode.GetAttribute("name");
          attributeList.Add(attribute);
        }
      }
    }

	  public string Name {
	    get { return name; }
	  }

    public UnitType Type {
      get { return type; }
    }

    public string TypeAsString {
      get { return typeAsString; }
    }
    
    public string NotificationOnAttack {
      get { return notificationOnAttack; }
    }
    
    public string NotificationOnCritical {
      get { return notificationOnCritical; }
    }
    
    public DealDamageType DealDamageType {
      get { return dealDamageType; }
    }
    
    public int WeightValue {
      get { return weightValue; }
    }
    
    /// <summary>
    /// Levels are one-based: level 1 returns the first Level child, and 0 or a number above the
    /// level count falls outside the list.
    /// </summary>
    public UnitLevelData GetLevelData(int level) {
      return levelList[level - 1];
    }
    
    public string DisplayName {
      get { return displayName; }
    }

    public string Description {
      get { return description; }
    }

    public string SpriteId {
      get { return spriteId; }
    }

    public int AttributeCount {
      get { return attributeList.Count; }
    }

    public string GetAttributeAt(int i) {
      return attributeList[i];
    }
    
    /// <summary>
    /// UnitType does not override Equals, so this compares references, which works because Convert
    /// always returns the shared instances. Flying crawlers count as crawlers here, while IsFlying
    /// is true only for them.
    /// </summary>
    public bool IsCrawler() {
      return UnitType.CRAWLER.Equals(type) ||
             UnitType.FLYING_CRAWLER.Equals(type);
    }
    
    public bool IsFlying() {
      return UnitType.FLYING_CRAWLER.Equals(type);
    }
    
    public UnitSize Size {
      get { return size; }
    }
    
    public int PlayerLifeDamage {
      get { return playerLifeDamage; }
    }
    
    public string NotificationOnRangedAttack {
      get { return notificationOnRangedAttack; }
    }

    public bool ShowDieVfx {
      get { return showDieVfx; }
    }

    public string NotificationOnDeath {
      get { return notificationOnDeath; }
    }

    public int PreloadPerRate {
      get { return preloadPerRate; }
    }
	}
}

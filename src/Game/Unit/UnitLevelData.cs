/*
 * Holds one level's combat stats for a unit kind, read from a Level XML node: life, damage,
 * critical chance, attack rate, speed, vision range and reward. Every attribute is read without a
 * presence check, so each Level node needs all seven. Values are kept in ObscuredInt and
 * ObscuredFloat fields, and the getters rely on implicit conversions back to plain int and float.
 */
using Velrivex.Xml;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Game.Unit {
  public class UnitLevelData {
    private readonly ObscuredInt life;
    private readonly ObscuredInt damage;
    private readonly ObscuredFloat criticalChance;
    private readonly ObscuredFloat attackRate;
    private readonly ObscuredInt speed;
    private readonly ObscuredInt visionRange;
    private readonly ObscuredInt reward;
    
    public UnitLevelData(AgXmlNode node) {
      life           = node.GetAttributeAsInt("life");
      damage         = node.GetAttributeAsInt("damage");
      criticalChance = node.GetAttributeAsFloat("criticalChance");
      attackRate     = node.GetAttributeAsFloat("attackRate");
      // Speed is in points; Unit.GetSpeed multiplies it by 0.08, so 10 points become 0.8.
      speed          = node.GetAttributeAsInt("speed");
      visionRange    = node.GetAttributeAsInt("visionRange");
      reward         = node.GetAttributeAsInt("reward");
    }

    public int VisionRange {
      get { return visionRange; }
    }
    
    public float AttackRate {
      get { return attackRate; }
    }
    
    public int Damage {
      get { return damage; }
    }
    
    public float CriticalChance {
      get { return criticalChance; }
    }

    public int Life {
      get { return life; }
    }

    public int Speed {
      get { return speed; }
    }

    public int Reward {
      get { return reward; }
    }
  }
}

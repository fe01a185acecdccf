/*
 * Holds a unit's hit points, kept between 0 and maxHp by damage and healing. Each change is
 * reported through an optional NotificationSystemComponent on the same object; without one, Post
 * does nothing.
 */
using UnityEngine;

public class Life : MonoBehaviour {
  public const string LIFE_INIT = "LifeInit";
  public const string LIFE_CHANGED = "LifeChanged";
  public const string TOOK_DAMAGE = "TookDamage";

  private static readonly string EVENT_DIED = "Died";

  [SerializeField]
  private int hp;

  [SerializeField]
  private int maxHp;

  private NotificationSystemComponent notificationSystem;

  private void Awake() {
    notificationSystem = GetComponent<NotificationSystemComponent>();
  }

  public void Init(int maxHp) {
    this.maxHp = maxHp;
    hp = maxHp;
    Post(LIFE_INIT);
  }

  public int HitPoints {
    get {
      return hp;
    }
  }

  public float Ratio {
    get {
      // Fraction of health left, e.g. 30 of 120 gives 0.25; maxHp must be non-zero for a
      // meaningful value.
      return (float)hp / (float)maxHp;
    }
  }

  public bool IsAlive {
    get {
      return hp > 0;
    }
  }

  public bool IsDead {
    get {
      return hp <= 0;
    }
  }

  public void TakeDamage(int damage) {
    hp -= damage;
    hp = hp < 0 ? 0 : hp;
    Post(LIFE_CHANGED);
    // TOOK_DAMAGE comes after LIFE_CHANGED, and listeners check for death when it arrives.
    Post(TOOK_DAMAGE);
  }

  public void Heal(int points) {
    hp += points;
    hp = hp > maxHp ? maxHp : hp;
    Post(LIFE_CHANGED);
  }

  public void SetHp(int newHp) {
    hp = newHp;
    hp = hp > maxHp ? maxHp : hp;
    Post(LIFE_CHANGED);
  }

  public void HealToMax() {
    hp = maxHp;
    Post(LIFE_CHANGED);
  }

  public void SetMaxHp(int newMaxHp) {
    // Neither clamps hp to the new maximum nor posts a notification.
    maxHp = newMaxHp;
  }

  private void Post(string notificationId) {
    if (notificationSystem != null) {
      notificationSystem.Post(notificationId);
    }
  }

  public int MaxHp { get {
      return maxHp;
    }
  }

  public bool IsFull { get {
      return hp == maxHp;
    }
  }
}

/*
 * Caches the components of the crawler a defender targets, so the defender can read its position,
 * tile, size and life without repeated lookups. Change fills the cache from a game object and
 * asserts that each component exists; Clear empties it. TilePosition, PhysicalCenter and
 * GoalReached read the cache unchecked, so they need a target set.
 */
using Game;
using Game.Unit;
using UnityEngine;

[System.Serializable]
public class DefenderTarget
{
    [SerializeField]
    private GameObject gameObject;

    private Transform transform;

    private TileTransform tileTransform;

    private Unit unit;

    private Crawler crawler;

    private Life life;

    public void Change(GameObject target)
    {
        Assertion.AssertNotNull(target);

        gameObject = target;
        transform = target.transform;

        tileTransform = target.GetComponent<TileTransform>();
        Assertion.AssertNotNull(tileTransform);

        unit = target.GetComponent<Unit>();
        Assertion.AssertNotNull(unit);

        crawler = target.GetComponent<Crawler>();
        Assertion.AssertNotNull(crawler);

        life = target.GetComponent<Life>();
        Assertion.AssertNotNull(life);
    }

    public void Clear()
    {
        gameObject = null;
        tileTransform = null;
        unit = null;
        crawler = null;
        life = null;
    }

    public Transform TargetTransform
    {
        get
        {
            return transform;
        }
    }

    public GameObject TargetGameObject 
    {
        get
        {
            return gameObject;
        }
    }

    public Crawler TargetCrawler
    {
        get
        {
            return crawler;
        }
    }

    public Common.Math.IntVector2 TilePosition
    {
        get 
        {
            return tileTransform.TilePosition;
        }
    }

    /// <summary>
    /// Falls back to 0 with no target, so range checks then use the attack radius alone.
    /// </summary>
    public float PhysicalRadius
    {
        get
        {
            if (unit == null)
            {
                return 0;
            }

            return unit.PhysicalRadius;
        }
    }

    public Vector3 PhysicalCenter
    {
        get
        {
            return unit.PhysicalCenter;
        }
    }

    public bool GoalReached
    {
        get
        {
            return crawler.GoalReached;
        }
    }

    /// <summary>
    /// Counts a cleared target, or one whose object Unity has destroyed, as dead.
    /// </summary>
    public bool IsDead
    {
        get
        {
            if (gameObject)
            {
                return life.IsDead;
            }

            return true;
        }
    }


    public Unit TargetUnit
    {
        get
        {
            return unit;
        }
    }
}

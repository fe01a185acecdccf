/*
 * Restarts a serialized BananaTree behaviour and resets its Killed bool variable to false.
 * Crawler.Init calls Restart, and subclasses may override it.
 */
using BananaTree;
using UnityEngine;

public class CrawlerBehaviour : MonoBehaviour
{
    private const string KILLED = "Killed";

    [SerializeField]
    private BananaTreeBehaviour bananaTree;

    private BntBool killedVariable;

    private void Awake()
    {
        Assertion.AssertNotNull(this.bananaTree);
        this.killedVariable = this.bananaTree.Variables.BoolMap.Get(KILLED);
    }

    public virtual void Restart()
    {
        this.bananaTree.Restart();
        this.killedVariable.Value = false;
    }
}

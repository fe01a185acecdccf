/*
 * Wraps a tk2d sprite in a BlinkTk2dSpriteFsm and forwards start, end and per-frame updates to it.
 * Kill hands the object back through its SwarmItem.
 */
using UnityEngine;

[RequireComponent(typeof(SwarmItem))]
public class BlinkingSprite : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite sprite;
    private Game.BlinkTk2dSpriteFsm blinkFsm;
    private SwarmItem swarmItem;

    /// <summary>
    /// Init must run before the first Update, StartBlink or EndBlink, because the FSM is only
    /// created here. Calling it again keeps the existing FSM, so a reused object goes on with its
    /// current blink state.
    /// </summary>
    public void Init()
    {
        if (blinkFsm == null)
        {
            blinkFsm = new Game.BlinkTk2dSpriteFsm(sprite);
        }
    }

    private void Awake()
    {
        Assertion.AssertNotNull(sprite);
        swarmItem = GetComponent<SwarmItem>();
        Assertion.AssertNotNull(swarmItem);
    }
    private void Update()
    {
        blinkFsm.Update();
    }

    public void StartBlink()
    {
        blinkFsm.StartBlink();
    }

    public void EndBlink()
    {
        blinkFsm.EndBlink();
    }

    public void Kill()
    {
        swarmItem.Kill();
    }
}

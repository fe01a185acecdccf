/*
 * Drives a unit's sprite animation from game events: idle, moving, attacking, getting ready, dying
 * and pausing. Awake maps each known clip name that the animator actually has, so a unit may lack
 * clips. Paths that check the map skip missing clips, while idle and the moves look clips up
 * directly and need them to exist. The direction, set by ResolveDirection from tile coordinates or
 * from a target transform, picks the clip and whether the sprite is mirrored. Attacks and death go
 * through a queue that is advanced every frame, and a pause can defer one clip until Resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common.Math;
using Game.Tile;

public class UnitView : BaseBehaviour
{
    private const string IDLE = "Idle";

    private const string MOVE_DOWN = "WalkDown";
    private const string MOVE_UP = "WalkUp";
    private const string MOVE_RIGHT = "WalkRight";
    private const string MOVE_LEFT = "WalkLeft";

    private const string ATTACK_DOWN = "AttackDown";
    private const string ATTACK_UP = "AttackUp";
    private const string ATTACK_RIGHT = "AttackRight";
    private const string ATTACK_LEFT = "AttackLeft";

    private const string ATTACK_DOWN_RANGED = "AttackDownRanged";
    private const string ATTACK_UP_RANGED = "AttackUpRanged";
    private const string ATTACK_RIGHT_RANGED = "AttackRightRanged";
    private const string ATTACK_LEFT_RANGED = "AttackLeftRanged";

    private const string ATTACK_READY = "AttackReady";
    private const string ATTACK_READY_RANGED = "AttackReadyRanged";

    private const string ATTACK_READY_DOWN = "AttackReadyDown";
    private const string ATTACK_READY_UP = "AttackReadyUp";
    private const string ATTACK_READY_RIGHT = "AttackReadyRight";
    private const string ATTACK_READY_LEFT = "AttackReadyLeft";

    private const string DIE = "Die";

    [SerializeField] private Transform center;
    [SerializeField] private tk2dSprite sprite;
    [SerializeField] private tk2dSpriteAnimator animator;

    [SerializeField] private Transform projectileStartUp;
    [SerializeField] private Transform projectileStartDown;
    [SerializeField] private Transform projectileStartRight;
    [SerializeField] private Transform projectileStartLeft;

    [SerializeField] private SphereCollider physicalSphere;

    /// <summary>
    /// Stays DOWN until a ResolveDirection call changes it.
    /// </summary>
    private Game.Direction direction = Game.Direction.DOWN;
    private bool paused;
    /// <summary>
    /// Set while paused by DoDie or by an attack. Resume plays it once and clears it, and Init
    /// clears it too.
    /// </summary>
    private tk2dSpriteAnimationClip resumeAnimationClip = null;
    /// <summary>
    /// The sign of this transform's x scale mirrors the sprite, which lets right-facing clips stand
    /// in for left.
    /// </summary>
    private Transform animatorTransform;
    /// <summary>
    /// Holds only the clips the animator has; a missing name is a missing key, and indexing it
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, tk2dSpriteAnimationClip> clipMap;
    private Game.SpriteAnimationQueue animQueue;
    private Game.AttackClipParams standardAttackParams;
    /// <summary>
    /// Built the first time DoRangedAttack runs, and reused afterwards.
    /// </summary>
    private Game.AttackClipParams rangedAttackParams;

    private void Awake()
    {
        Assertion.AssertNotNull(center);
        Assertion.AssertNotNull(sprite);
        Assertion.AssertNotNull(animator);

        animatorTransform = animator.transform;

        string[] allClips =
        {
            /* Move. */
            IDLE, MOVE_DOWN, MOVE_UP, MOVE_RIGHT, MOVE_LEFT,
            /* Attacks. */
            ATTACK_DOWN, ATTACK_UP, ATTACK_RIGHT, ATTACK_LEFT,
            ATTACK_DOWN_RANGED, ATTACK_UP_RANGED, ATTACK_RIGHT_RANGED, ATTACK_LEFT_RANGED,
            /* Ready. */
            ATTACK_READY_DOWN, ATTACK_READY_UP, ATTACK_READY_RIGHT, ATTACK_READY_LEFT,
            ATTACK_READY, ATTACK_READY_RANGED,
            /* Die. */
            DIE
        };

        clipMap = new Dictionary<string, tk2dSpriteAnimationClip>();
        for (int i = 0; i < allClips.Length; ++i)
        {
            tk2dSpriteAnimationClip clip = animator.GetClipByName(allClips[i]);
            if (clip != null)
            {
                clipMap[allClips[i]] = clip;
            }
        }

        // The queue plays the enqueued clips in order on this animator; Update must advance it
        // every frame.
        animQueue = new Game.SpriteAnimationQueue(animator);

        // Pairs each direction's attack clip with its ready clip; the ranged parameters reuse
        // these same ready clips.
        standardAttackParams = new Game.AttackClipParams(ATTACK_UP, ATTACK_READY_UP,
            ATTACK_DOWN, ATTACK_READY_DOWN,
            ATTACK_RIGHT, ATTACK_READY_RIGHT,
            ATTACK_LEFT, ATTACK_READY_LEFT);

        Assertion.AssertNotNull(physicalSphere);
    }

    private void Update()
    {
        animQueue.Update();
    }

    public tk2dSpriteAnimator Animator
    {
        get { return animator; }
    }

    public void Init()
    {
        Assertion.AssertNotNull(animator, "animator");

        sprite.color = Common.ColorUtils.WHITE;

        // Sets alpha to 1 explicitly, whatever alpha ColorUtils.WHITE carries, so an earlier fade
        // or tint is undone.
        Color unitColor = sprite.color;
        unitColor.a = 1f;
        sprite.color = unitColor;

        resumeAnimationClip = null;

        // Clears the paused flag, so a reused view starts out animating.
        Resume();
    }

    public Game.Direction Direction
    {
        get { return direction; }
    }

    public void DoIdle()
    {
        if (paused)
        {
            return;
        }

        // Needs an Idle clip; without one the map lookup throws.
        PlayIfNotPlaying(IDLE);
    }

    public bool HasDieAnimation()
    {
        return clipMap.ContainsKey(DIE);
    }

    /// <summary>
    /// While paused, only records Die for Resume, and this lookup throws if the unit has no Die
    /// clip; HasDieAnimation lets callers check first. Otherwise it clears the queue, plays Die if
    /// it exists, and faces right so the clip is not mirrored.
    /// </summary>
    public void DoDie()
    {
        if (paused)
        {
            resumeAnimationClip = clipMap[DIE];
            return;
        }

        FaceRight();
        animQueue.Stop();
        EnqueueIfExists(DIE);
        animQueue.Play();
    }

    public void DoMove()
    {
        if (paused)
        {
            return;
        }

        // Up and down have their own clips; left and right are handled by DoMoveHorizontal.
        if (direction == Game.Direction.DOWN)
        {
            PlayIfNotPlaying(MOVE_DOWN);
        }
        else if (direction == Game.Direction.UP)
        {
            PlayIfNotPlaying(MOVE_UP);
        }
        else
        {
            DoMoveHorizontal();
        }
    }

    /// <summary>
    /// Whether a WalkLeft clip exists decides the approach. With it, the direction's own clip plays
    /// and the scale is left alone. Without it, WalkRight plays, mirrored for left.
    /// </summary>
    private void DoMoveHorizontal()
    {
        if (clipMap.ContainsKey(MOVE_LEFT))
        {
            if (direction == Game.Direction.LEFT)
            {
                PlayIfNotPlaying(MOVE_LEFT);
            }
            else if (direction == Game.Direction.RIGHT)
            {
                PlayIfNotPlaying(MOVE_RIGHT);
            }
        }
        else
        {
            if (direction == Game.Direction.LEFT)
            {
                FaceLeft();
                PlayIfNotPlaying(MOVE_RIGHT);
            }
            else if (direction == Game.Direction.RIGHT)
            {
                FaceRight();
                PlayIfNotPlaying(MOVE_RIGHT);
            }
        }
    }

    private void PlayIfNotPlaying(string clipName)
    {
        PlayIfNotPlaying(clipMap[clipName]);
    }

    /// <summary>
    /// Restarts only when a different clip is playing, so calling this every frame does not reset
    /// the animation.
    /// </summary>
    private void PlayIfNotPlaying(tk2dSpriteAnimationClip clip)
    {
        if (!animator.IsPlaying(clip))
        {
            animator.Stop();
            animator.Play(clip);
        }
    }

    /// <summary>
    /// Makes the x scale negative, for example 2 becomes -2. A scale that is already negative is
    /// left alone.
    /// </summary>
    private void FaceLeft()
    {
        Vector3 scale = animatorTransform.localScale;
        if (scale.x < 0)
        {
            return;
        }
        scale.x *= -1;
        animatorTransform.localScale = scale;
    }

    /// <summary>
    /// Makes the x scale positive, for example -2 becomes 2. A scale of 0 stays 0.
    /// </summary>
    private void FaceRight()
    {
        Vector3 scale = animatorTransform.localScale;
        if (scale.x > 0)
        {
            return;
        }
        scale.x = Mathf.Abs(scale.x);
        animatorTransform.localScale = scale;
    }

    public void DoAttack()
    {
        DoAttack(standardAttackParams, ATTACK_READY);
    }

    public void DoRangedAttack()
    {
        if (rangedAttackParams == null)
        {
            rangedAttackParams = new Game.AttackClipParams(ATTACK_UP_RANGED, ATTACK_READY_UP,
                ATTACK_DOWN_RANGED, ATTACK_READY_DOWN,
                ATTACK_RIGHT_RANGED, ATTACK_READY_RIGHT,
                ATTACK_LEFT_RANGED, ATTACK_READY_LEFT);
        }
        DoAttack(rangedAttackParams, ATTACK_READY_RANGED);
    }

    private void DoAttack(Game.AttackClipParams clips, string resumeReadyClip)
    {
        if (paused)
        {
            // While paused, only the generic ready clip is saved for Resume, when the unit has it;
            // the attack itself is skipped.
            if (clipMap.ContainsKey(resumeReadyClip))
            {
                resumeAnimationClip = clipMap[resumeReadyClip];
            }
            return;
        }

        // Clearing the queue and resetting to right-facing first keeps mirroring left from an
        // earlier move from carrying into up or down attacks.
        animQueue.Stop();
        FaceRight();


        // The attack clip is queued before the ready clip, so the unit settles into its ready pose
        // after the swing. Missing clips are skipped.
        if (direction == Game.Direction.DOWN)
        {
            EnqueueIfExists(clips.Down.AttackClip);
            EnqueueIfExists(clips.Down.ReadyClip);
        }
        else if (direction == Game.Direction.UP)
        {
            EnqueueIfExists(clips.Up.AttackClip);
            EnqueueIfExists(clips.Up.ReadyClip);
        }
        else
        {
            DoAttackHorizontal(clips);
        }

        animQueue.Play();
    }

    /// <summary>
    /// With a left attack clip, the left and right clips play unmirrored. Without one, the right
    /// clips play and are mirrored when facing left.
    /// </summary>
    private void DoAttackHorizontal(Game.AttackClipParams clips)
    {
        if (clipMap.ContainsKey(clips.Left.AttackClip))
        {
            FaceRight();
            if (direction == Game.Direction.LEFT)
            {
                EnqueueIfExists(clips.Left.AttackClip);
                EnqueueIfExists(clips.Left.ReadyClip);
            }
            else if (direction == Game.Direction.RIGHT)
            {
                EnqueueIfExists(clips.Right.AttackClip);
                EnqueueIfExists(clips.Right.ReadyClip);
            }
        }
        else
        {
            if (direction == Game.Direction.LEFT)
            {
                FaceLeft();
            }
            else if (direction == Game.Direction.RIGHT)
            {
                FaceRight();
            }
            EnqueueIfExists(clips.Right.AttackClip);
            EnqueueIfExists(clips.Right.ReadyClip);
        }
    }


    /// <summary>
    /// Missing clips are skipped, so a unit with a partial clip set still plays what it has.
    /// </summary>
    private void EnqueueIfExists(string clipName)
    {
        if (clipMap.ContainsKey(clipName))
        {
            animQueue.Enqueue(clipMap[clipName]);
        }
    }

    /// <summary>
    /// Stops the animator first. If the unit lacks the ready clip for its direction, the animator
    /// is left stopped. This method does not change the mirroring.
    /// </summary>
    public void DoAttackReady()
    {
        if (paused)
        {
            return;
        }

        animator.Stop();

        if (direction == Game.Direction.DOWN)
        {
            CheckExistsThenPlay(ATTACK_READY_DOWN);
        }
        else if (direction == Game.Direction.UP)
        {
            CheckExistsThenPlay(ATTACK_READY_UP);
        }
        else if (direction == Game.Direction.LEFT)
        {
            CheckExistsThenPlay(ATTACK_READY_LEFT);
        }
        else if (direction == Game.Direction.RIGHT)
        {
            CheckExistsThenPlay(ATTACK_READY_RIGHT);
        }
    }

    private void CheckExistsThenPlay(string clipName)
    {
        if (clipMap.ContainsKey(clipName))
        {
            PlayIfNotPlaying(clipName);
        }
    }

    private tk2dSpriteAnimationClip GetClip(string clipName)
    {
        return clipMap[clipName];
    }

    /// <summary>
    /// Returns early when the tiles coincide. Otherwise the vertical difference wins, and only
    /// tiles in the same row use x. A positive y difference means DOWN in this mapping. For
    /// example, from (2, 3) to (5, 4) the y difference is 1, so the direction is DOWN even though x
    /// differs by 3.
    /// </summary>
    public void ResolveDirection(IntVector2 current, IntVector2 target)
    {
        int distance = TileUtils.Distance(current, target);
        if (distance == 0)
        {
            return;
        }

        int yDiff = target.y - current.y;
        if (yDiff > 0)
        {
            direction = Game.Direction.DOWN;
            return;
        }
        else if (yDiff < 0)
        {
            direction = Game.Direction.UP;
            return;
        }

        int xDiff = target.x - current.x;
        if (xDiff > 0)
        {
            direction = Game.Direction.RIGHT;
            return;
        }
        else if (xDiff < 0)
        {
            direction = Game.Direction.LEFT;
            return;
        }

        // Reached only when the distance is non-zero but both differences are zero; the direction
        // is then left unchanged.
        Assertion.Assert(false, "Can't resolve direction.");
    }

    /// <summary>
    /// The larger world-space axis wins, and ties go to the vertical branch. Positive y means UP
    /// here, the opposite of the tile mapping. For example, a delta of (3, -1) gives RIGHT, and (2,
    /// 2) gives UP.
    /// </summary>
    public void ResolveDirection(Transform target)
    {
        Vector3 deltaPosition = target.position - SelfTransform.position;

        if (Mathf.Abs(deltaPosition.x) > Mathf.Abs(deltaPosition.y))
        {
            if (Comparison.TolerantGreaterThanOrEquals(deltaPosition.x, 0))
            {
                direction = Game.Direction.RIGHT;
            }
            else
            {
                direction = Game.Direction.LEFT;
            }
        }
        else
        {
            if (Comparison.TolerantGreaterThanOrEquals(deltaPosition.y, 0))
            {
                direction = Game.Direction.UP;
            }
            else
            {
                direction = Game.Direction.DOWN;
            }
        }
    }

    public Vector3 Center
    {
        get { return center.position; }
    }

    public Transform CenterTransform
    {
        get { return center; }
    }

    /// <summary>
    /// While the paused flag is set, the Do methods do nothing, and DoDie and the attacks only
    /// record a clip for Resume.
    /// </summary>
    public void Pause()
    {
        animator.Pause();
        paused = true;
    }

    public void Resume()
    {
        animator.Resume();
        if (resumeAnimationClip != null)
        {
            // The deferred clip replaces whatever the animator was paused on.
            animator.Play(resumeAnimationClip);
            resumeAnimationClip = null;
        }
        paused = false;
    }

    /// <summary>
    /// Uses the start transform for the current direction when one is set, and falls back to the
    /// center otherwise.
    /// </summary>
    public Vector3 ResolveProjectileStartPosition()
    {
        if (direction == Game.Direction.DOWN && projectileStartDown != null)
        {
            return projectileStartDown.position;
        }
        else if (direction == Game.Direction.UP && projectileStartUp != null)
        {
            return projectileStartUp.position;
        }
        else if (direction == Game.Direction.RIGHT && projectileStartRight != null)
        {
            return projectileStartRight.position;
        }
        else if (direction == Game.Direction.LEFT && projectileStartLeft != null)
        {
            return projectileStartLeft.position;
        }
        return center.position;
    }

    public float PhysicalRadius
    {
        get { return physicalSphere.radius; }
    }

    public Bounds PhysicalBounds
    {
        get { return physicalSphere.bounds; }
    }

    /// <summary>
    /// Replaces the whole color, alpha included; Init restores opaque white.
    /// </summary>
    public void Tint(Color color)
    {
        sprite.color = color;
    }
}

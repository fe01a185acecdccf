/*
 * Plays queued tk2d clips one after another through a small state machine that the owner must tick
 * with Update. Enqueue adds clips, and Play leaves Idle to play the front clip. A clip with wrap
 * mode Once is followed by the next clip after its length, while any other wrap mode holds in
 * WaitUntilStop until Stop. Stop halts the animator and empties the queue, and an empty queue
 * returns the machine to Idle.
 */
using Common.Fsm;
using System.Collections.Generic;

namespace Game {
  public class SpriteAnimationQueue {
    private const string IDLE = "Idle";
    private const string PLAY = "Play";
    private const string PLAY_ENDS = "PlayEnds";
    private const string PLAYS_INDEFINITELY = "PlaysIndefinitely";
    private const string QUEUE_EMPTY = "QueueEmpty";
    private const string STOP = "Stop";
    private const string FINISHED = "Finished";

    private tk2dSpriteAnimator animator;
    private Queue<tk2dSpriteAnimationClip> clipQueue;

    private Fsm fsm;
    private FsmState idle;
    private Common.Fsm.Action.TimedWaitAction animationWaitAction;

    public SpriteAnimationQueue(tk2dSpriteAnimator animator) {
      this.animator = animator;
      clipQueue = new Queue<tk2dSpriteAnimationClip>();
      PrepareFsm();
    }

    private void PrepareFsm() {
      fsm = new Fsm(animator.name + ".SpriteAnimationQueue");
      idle = fsm.AddState(IDLE);
      FsmState playFront = fsm.AddState("PlayFront");
      FsmState waitUntilStop = fsm.AddState("WaitUntilStop");
      FsmState stopAnimation = fsm.AddState("StopAnimation");
      FsmState animationWait = fsm.AddState("AnimationWait");

      playFront.AddAction(new FsmDelegateAction(playFront, (FsmState owner) => {
        if (clipQueue.Count == 0) {
          owner.SendEvent(QUEUE_EMPTY);
          return;
        }
        tk2dSpriteAnimationClip clip = clipQueue.Dequeue();
        animator.Play(clip);
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once) {
          // Waits one pass of the clip, frame count divided by fps: 24 frames at 12 fps gives 2
          // seconds before the next clip starts.
          animationWaitAction.Init(clip.frames.Length / clip.fps);
          owner.SendEvent(PLAY_ENDS);
        } else {
          owner.SendEvent(PLAYS_INDEFINITELY);
        }
      }));

      animationWaitAction = new Common.Fsm.Action.TimedWaitAction(
        animationWait, "WorldTime", FINISHED);
      animationWait.AddAction(animationWaitAction);

      stopAnimation.AddAction(new FsmDelegateAction(stopAnimation, (FsmState owner) => {
        animator.Stop();
        // Clearing drops any clips not yet played, so a later Play uses only what is enqueued
        // after Stop.
        clipQueue.Clear();
        owner.SendEvent(FINISHED);
      }));

      // Only Idle has a PLAY transition; clips enqueued during playback are dequeued when a Once
      // clip finishes.
      idle.AddTransition(PLAY, playFront);
      playFront.AddTransition(PLAY_ENDS, animationWait);
      playFront.AddTransition(PLAYS_INDEFINITELY, waitUntilStop);
      playFront.AddTransition(QUEUE_EMPTY, idle);
      animationWait.AddTransition(FINISHED, playFront);
      animationWait.AddTransition(STOP, stopAnimation);
      waitUntilStop.AddTransition(STOP, stopAnimation);
      stopAnimation.AddTransition(FINISHED, idle);
      fsm.Start(IDLE);
    }

    public void Enqueue(tk2dSpriteAnimationClip clip) {
      clipQueue.Enqueue(clip);
    }

    public void Play() {
      fsm.SendEvent(PLAY);
    }

    public void Stop() {
      // Idle has no STOP transition, so the event is sent only from the other states.
      if (fsm.GetCurrentState() != idle) {
        fsm.SendEvent(STOP);
      }
    }

    public void Update() {
      fsm.Update();
    }
  }
}

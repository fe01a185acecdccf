/*
 * Shows and hides a unit's health bar and scales it to the remaining hit-point ratio. It reacts to
 * notifications from Life and to explicit show and hide requests. A state machine chooses
 * visibility: Hidden, TimedShown (visible for WAIT_SHOW_TIME after a change), Shown (visible until
 * a hide request, which falls back to TimedShown) and Dead. Each frame, Update ticks the machine
 * and copies the current state's name into the serialized currentState field.
 */
using UnityEngine;
using Common;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Notification;
using Notification = Common.Notification.Notification;

public class LifeView : NotificationHandlerComponent {
  private const string HIDDEN = "Hidden";
  private const string LIFE_CHANGED = "LifeChanged";
  private const string WAIT_FINISHED = "WaitFinished";
  private const string DIED = "Died";
  private const string REQUEST_SHOW = "RequestShow";
  private const string REQUEST_HIDE = "RequestHide";

  private const float WAIT_SHOW_TIME = 3f;

  public const string NOTIF_REQUEST_SHOW = "NotifRequestShow";
  public const string NOTIF_REQUEST_HIDE = "NotifRequestHide";

  [SerializeField]
  private Life life;

  [SerializeField]
  private Transform scaleTarget;

  private Fsm fsm;

  [SerializeField]
  private string currentState;

  private FsmState hidden;
  private FsmState timedShown;
  private FsmState shown;

  private void Awake() {
    Assertion.AssertNotNull(life);
    Assertion.AssertNotNull(scaleTarget);
    PrepareFsm();
    fsm.Start(HIDDEN);
  }

  private void PrepareFsm() {
    fsm = new Fsm("HideShowLifeView");
    hidden = fsm.AddState(HIDDEN);
    timedShown = fsm.AddState("TimedShown");
    shown = fsm.AddState("Shown");
    FsmState dead = fsm.AddState("Dead");

    hidden.AddAction(new FsmDelegateAction(hidden, (FsmState owner) => {
      Utils.HideObject(gameObject, true);
    }));

    timedShown.AddAction(new FsmDelegateAction(timedShown, (FsmState owner) => {
      Utils.ShowObject(gameObject, true);
    }));

    TimedWaitAction timedWaitAction = new TimedWaitAction(
      timedShown, "WorldTime", WAIT_FINISHED);
    timedWaitAction.Init(WAIT_SHOW_TIME);
    timedShown.AddAction(timedWaitAction);

    shown.AddAction(new FsmDelegateAction(shown, (FsmState owner) => {
      Utils.ShowObject(gameObject, true);
    }));

    dead.AddAction(new FsmDelegateAction(dead, (FsmState owner) => {
      Utils.HideObject(gameObject, true);
    }));

    hidden.AddTransition(LIFE_CHANGED, timedShown);
    hidden.AddTransition(DIED, dead);
    hidden.AddTransition(REQUEST_SHOW, shown);

    // A change while already timed-shown re-enters the same state, which is how repeated hits keep
    // the bar visible.
    timedShown.AddTransition(LIFE_CHANGED, timedShown);
    timedShown.AddTransition(WAIT_FINISHED, hidden);
    timedShown.AddTransition(DIED, dead);
    timedShown.AddTransition(REQUEST_SHOW, shown);

    shown.AddTransition(REQUEST_HIDE, timedShown);
    // Dead has no outgoing transitions; only Init, reached on LIFE_INIT, restarts the machine in
    // Hidden.
    shown.AddTransition(DIED, dead);
  }

  private void Update() {
    fsm.Update();
    currentState = fsm.GetCurrentState().GetName();
  }

  public override string GetNotificationHandlerId() {
    return gameObject.name + " LifeView";
  }

  public override void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
    case Life.LIFE_INIT:
      Init();
      break;
    case Life.LIFE_CHANGED:
      UpdateView();
      // Life posts LIFE_CHANGED before TOOK_DAMAGE, so a killing hit first moves the bar to
      // TimedShown and then to Dead.
      SendLifeChanged();
      break;
    case Life.TOOK_DAMAGE:
      if (life.IsDead) {
        fsm.SendEvent(DIED);
      }
      break;
    case NOTIF_REQUEST_SHOW:
      if (!life.IsDead) {
        fsm.SendEvent(REQUEST_SHOW);
      }
      break;
    case NOTIF_REQUEST_HIDE:
      if (!life.IsDead) {
        RequestHide();
      }
      break;
    }
  }

  private void RequestHide() {
    if (fsm.GetCurrentState() == shown) {
      fsm.SendEvent(REQUEST_HIDE);
    }
  }

  private void SendLifeChanged() {
    FsmState currentState = fsm.GetCurrentState();
    // Shown and Dead ignore life changes, so a manually shown bar stays up and a dead one stays
    // hidden.
    if (currentState == timedShown || currentState == hidden) {
      fsm.SendEvent(LIFE_CHANGED);
    }
  }

  private void Init() {
    UpdateView();
    fsm.Start(HIDDEN);
  }

  private void UpdateView() {
    // Only x is scaled: a ratio of 0.25 draws the bar at a quarter of its full width.
    Vector3 updatedScale = new Vector3(life.Ratio, 1f, 1f);
    scaleTarget.localScale = updatedScale;
  }
}

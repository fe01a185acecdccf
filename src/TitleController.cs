/*
 * Runs the title screen as a state machine. It fades an overlay sprite in, shows the title view
 * and fades the overlay out. Once play is requested, it fades in again while the view is destroyed
 * and the listed scenes are loaded additively, then fades out. Awake builds and starts the machine
 * and immediately requests opening, and Update ticks it. A "RequestPlayGame" notification sends
 * PLAY, which is wired only from the Opened state. Input is locked during each fade sequence, and
 * the title's own input layer is pushed only while opened.
 */
using Common;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Notification;
using Game.Input;
using UnityEngine;

/// <summary>
///     Controls the game title.
/// </summary>
public class TitleController : MonoBehaviour, NotificationHandler {
    [SerializeField] private string inputLayerName;
    [SerializeField] private tk2dSprite overlaySprite;
    [SerializeField] private GameObject view;
    [SerializeField] private string[] scenesToLoad;

    /// <summary>
    /// Event names. FINISHED is the event that every fade action, and the two states that end
    /// themselves, send to move on.
    /// </summary>
    private const string CLOSED = "Closed";
    private const string REQUEST_OPEN = "RequestOpen";
    private const string PLAY = "Play";
    private const string FINISHED = "Finished";

    /// <summary>
    /// Each fade lasts 0.2 seconds on the "SystemTime" reference, so opening takes about 0.4
    /// seconds of fading and closing takes another 0.4.
    /// </summary>
    private const float FADE_DURATION = 0.2f;

    private Fsm fsm;

    void Awake() {
        Assertion.AssertNotEmpty(inputLayerName);
        Assertion.AssertNotNull(overlaySprite);
        Assertion.Assert(scenesToLoad.Length > 0);
        PrepareFsm();
        NotificationSystem.GetInstance().AddHandler(this);
    }

    void OnDestroy() {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    private void PrepareFsm() {
        fsm = new Fsm("TitleController");

        FsmState closedState = fsm.AddState(CLOSED);
        FsmState openFadeInOverlayState = fsm.AddState("OpenFadeInOverlay");
        FsmState showState = fsm.AddState("Show");
        FsmState openFadeOutOverlayState = fsm.AddState("OpenFadeOutOverlay");
        FsmState openedState = fsm.AddState("Opened");
        FsmState closeFadeInOverlayState = fsm.AddState("CloseFadeInOverlay");
        FsmState hideAndLoadState = fsm.AddState("HideAndLoad");
        FsmState closeFadeOutOverlayState = fsm.AddState("CloseFadeOutOverlay");
        FsmState doneState = fsm.AddState("Done");

        closedState.AddAction(new FsmDelegateAction(closedState, delegate(FsmState owner) {
            Hide();
        }));

        openFadeInOverlayState.AddAction(new FsmDelegateAction(openFadeInOverlayState, delegate(FsmState owner) {
            // The lock layer is pushed before the fade in and popped in Opened, which holds off
            // input until the title is fully visible.
            InputLayerSystem.GetInstance().PushLockLayer();
        }));

        FadeTk2dSpriteAction openFadeInOverlayAction = new FadeTk2dSpriteAction(openFadeInOverlayState,
                                                                                "SystemTime");
        openFadeInOverlayAction.Init(overlaySprite, 0.0f, 1.0f, FADE_DURATION, FINISHED);
        openFadeInOverlayState.AddAction(openFadeInOverlayAction);

        showState.AddAction(new FsmDelegateAction(showState, delegate(FsmState owner) {
            Show();
            // The state ends itself as soon as the view is active and moves on to the fade out.
            owner.SendEvent(FINISHED);
        }));

        FadeTk2dSpriteAction openFadeOutOverlayAction = new FadeTk2dSpriteAction(openFadeOutOverlayState,
                                                                                 "SystemTime");
        openFadeOutOverlayAction.Init(overlaySprite, 1.0f, 0.0f, FADE_DURATION, FINISHED);
        openFadeOutOverlayState.AddAction(openFadeOutOverlayAction);

        openedState.AddAction(new FsmDelegateAction(openedState, delegate(FsmState owner) {
            InputLayerSystem.GetInstance().PopLockLayer();
            // The lock is released before the title's own layer is pushed. Pop in the closing
            // state relies on this same layer name.
            InputLayerSystem.GetInstance().Push(inputLayerName);
            NotificationSystem.GetInstance().Post("TitleOpened");
            NotificationSystem.GetInstance().Post("TitleLoaded");
        }));

        closeFadeInOverlayState.AddAction(new FsmDelegateAction(closeFadeInOverlayState, delegate(FsmState owner) {
            // The title layer is removed before input is locked again for the closing fades, the
            // reverse of the order in Opened.
            InputLayerSystem.GetInstance().Pop(inputLayerName);
            InputLayerSystem.GetInstance().PushLockLayer();
        }));

        FadeTk2dSpriteAction closeFadeInOverlayAction = new FadeTk2dSpriteAction(closeFadeInOverlayState,
                                                                                 "SystemTime");
        closeFadeInOverlayAction.Init(overlaySprite, 0.0f, 1.0f, FADE_DURATION, FINISHED);
        closeFadeInOverlayState.AddAction(closeFadeInOverlayAction);

        hideAndLoadState.AddAction(new FsmDelegateAction(hideAndLoadState, delegate(FsmState owner) {
            // The view is hidden and destroyed while the overlay is fully opaque, so its removal
            // is not seen; the scenes to load are added then.
            Hide();
            DestroyImmediate(view);
            foreach (string scene in scenesToLoad) {
                Application.LoadLevelAdditive(scene);
            }
            owner.SendEvent(FINISHED);
        }));

        FadeTk2dSpriteAction closeFadeOutOverlayAction = new FadeTk2dSpriteAction(closeFadeOutOverlayState,
                                                                                  "SystemTime");
        closeFadeOutOverlayAction.Init(overlaySprite, 1.0f, 0.0f, FADE_DURATION, FINISHED);
        closeFadeOutOverlayState.AddAction(closeFadeOutOverlayAction);

        doneState.AddAction(new FsmDelegateAction(doneState, delegate(FsmState owner) {
            InputLayerSystem.GetInstance().PopLockLayer();
            NotificationSystem.GetInstance().Post("OpenLevelSelect");
            // The controller destroys its own object last, after releasing the lock and announcing
            // level select. This stops Update from ticking the machine, and OnDestroy unregisters
            // the handler.
            DestroyImmediate(gameObject);
        }));

        closedState.AddTransition(REQUEST_OPEN, openFadeInOverlayState);
        openFadeInOverlayState.AddTransition(FINISHED, showState);
        showState.AddTransition(FINISHED, openFadeOutOverlayState);
        openFadeOutOverlayState.AddTransition(FINISHED, openedState);
        openedState.AddTransition(PLAY, closeFadeInOverlayState);
        closeFadeInOverlayState.AddTransition(FINISHED, hideAndLoadState);
        hideAndLoadState.AddTransition(FINISHED, closeFadeOutOverlayState);
        closeFadeOutOverlayState.AddTransition(FINISHED, doneState);

        // Start puts the machine in Closed, whose action hides the view, and the REQUEST_OPEN sent
        // right after begins the opening fade.
        fsm.Start(CLOSED);
        fsm.SendEvent(REQUEST_OPEN);
    }

    private void Hide() {
        view.SetActive(false);
    }

    private void Show() {
        view.SetActive(true);
    }

    void Update() {
        fsm.Update();
    }

    public string GetNotificationHandlerId() {
        return "TitleController";
    }

    public void HandleNotification(Notification notification) {
        switch (notification.GetId()) {
            case "RequestPlayGame":
                fsm.SendEvent(PLAY);
                break;
        }
    }
}

/*
 * Opens and closes the shop view through a state machine that fades an overlay sprite in, swaps
 * the view's visibility while covered, then fades the overlay out again. RequestOpenShop and
 * RequestCloseShop notifications feed events into the machine, and Update ticks it every frame so
 * the fade actions progress. Input is locked during each transition; once opened, the shop's own
 * input layer and an above-mask layer are pushed, and they are popped again when closing starts.
 * ShopOpened and ShopClosed are posted as each transition completes.
 */
using UnityEngine;
using Common.Notification;
using Common.Fsm;
using Common.Fsm.Action;
using Game.Input;

public class ShopScreen : MonoBehaviour, NotificationHandler
{
    /// <summary>
    /// CLOSED is both a state name and the start state; the other three strings are event names.
    /// </summary>
    private const string CLOSED = "Closed";
    private const string REQUEST_OPEN = "RequestOpen";
    private const string REQUEST_CLOSE = "RequestClose";
    private const string FINISHED = "Finished";
    
    /// <summary>
    /// Duration of each of the four overlay fades; an open or a close runs two of them back to
    /// back.
    /// </summary>
    private const float FADE_DURATION = 0.2f;
    
    [SerializeField]
    private GameObject view;
    
    [SerializeField]
    private InputLayer inputLayer;
    
    [SerializeField]
    private string aboveMaskInputLayerName;
    
    [SerializeField]
    private tk2dSprite overlaySprite;
    
    private Fsm fsm;
    
    private InputLayerSystem inputLayerSystem;
    
    private void Awake()
    {
        Assertion.AssertNotNull(this.view);
        Assertion.AssertNotNull(this.inputLayer);
        Assertion.AssertNotEmpty(this.aboveMaskInputLayerName);
        Assertion.AssertNotNull(this.overlaySprite);
        
        this.inputLayerSystem = InputLayerSystem.GetInstance();
        
        // The machine is built and started before the handler registers, so notifications only
        // arrive once fsm exists.
        this.PrepareFsm();
        
        NotificationSystem.GetInstance().AddHandler(this);
    }
    
    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }
    
    private void PrepareFsm()
    {
        this.fsm = new Fsm("ShopScreen");
        
        // States
        FsmState closedState = this.fsm.AddState(CLOSED);
        FsmState openFadeInOverlayState = this.fsm.AddState("OpenFadeInOverlay");
        FsmState showState = this.fsm.AddState("Show");
        FsmState openFadeOutOverlayState = this.fsm.AddState("OpenFadeOutOverlay");
        FsmState openedState = this.fsm.AddState("Opened");
        FsmState closeFadeInOverlayState = this.fsm.AddState("CloseFadeInOverlay");
        FsmState hideState = this.fsm.AddState("Hide");
        FsmState closeFadeOutOverlayState = this.fsm.AddState("CloseFadeOutOverlay");
        FsmState popLockLayerState = this.fsm.AddState("PopLockLayer");
        
        // Actions
        closedState.AddAction(new FsmDelegateAction(closedState,
            delegate(FsmState owner)
        {
            // Runs when Closed is entered, at start and after every close, hiding the view and
            // posting ShopClosed.
            this.Hide();
            NotificationSystem.GetInstance().Post("ShopClosed");
        }));

        openFadeInOverlayState.AddAction(new FsmDelegateAction(openFadeInOverlayState,
            delegate(FsmState owner)
        {
            // This lock layer is pushed before the fade and popped in Opened, so input stays
            // blocked for the whole opening sequence.
            InputLayerSystem.GetInstance().PushLockLayer();
        }));

        FadeTk2dSpriteAction openFadeInOverlayAction = new FadeTk2dSpriteAction(openFadeInOverlayState, "SystemTime");
        // Fades the overlay from 0 to 1 and sends FINISHED when done, which moves the machine on
        // to Show.
        openFadeInOverlayAction.Init(overlaySprite, 0, 1, FADE_DURATION, FINISHED);
        openFadeInOverlayState.AddAction(openFadeInOverlayAction);
        
        showState.AddAction(new FsmDelegateAction(showState,
            delegate(FsmState owner)
        {
            // The view is switched on while the overlay fully covers it, then FINISHED moves
            // straight on to the fade-out.
            this.Show();
            owner.SendEvent(FINISHED);
        }));
        
        FadeTk2dSpriteAction openFadeOutOverlayAction = new FadeTk2dSpriteAction(openFadeOutOverlayState, "SystemTime");
        openFadeOutOverlayAction.Init(overlaySprite, 1, 0, FADE_DURATION, FINISHED);
        openFadeOutOverlayState.AddAction(openFadeOutOverlayAction);
        
        openedState.AddAction(new FsmDelegateAction(openedState,
            delegate(FsmState owner)
        {
            // Release the lock layer pushed while opening.
            this.inputLayerSystem.PopLockLayer();

            // Switch to the opened input layers.
            this.inputLayerSystem.Push(this.inputLayer.gameObject.name);
            // Pushed after the shop's own layer so it sits on top; closing pops the two in reverse
            // order.
            this.inputLayerSystem.Push(this.aboveMaskInputLayerName);
                    
            // Notification that the shop changed to its open state.
            NotificationSystem.GetInstance().Post("ShopOpened");
        }));
        
        // Closing mirrors opening: the opened layers are popped and a fresh lock layer is pushed
        // before the overlay fades in.
        closeFadeInOverlayState.AddAction(new FsmDelegateAction(closeFadeInOverlayState,
            delegate(FsmState owner)
        {
            // Switch back to closed input layer.
            this.inputLayerSystem.Pop(this.aboveMaskInputLayerName);
            this.inputLayerSystem.Pop(this.inputLayer.gameObject.name);
                    
            // Switch to the 'closed' lock layer.
            this.inputLayerSystem.PushLockLayer();
        }));
        
        FadeTk2dSpriteAction closeFadeInOverlayAction = new FadeTk2dSpriteAction(closeFadeInOverlayState, "SystemTime");
        closeFadeInOverlayAction.Init(overlaySprite, 0, 1, FADE_DURATION, FINISHED);
        closeFadeInOverlayState.AddAction(closeFadeInOverlayAction);
        
        hideState.AddAction(new FsmDelegateAction(hideState,
            delegate(FsmState owner)
        {
            // The view is hidden under the covering overlay, mirroring Show.
            this.Hide();
            owner.SendEvent(FINISHED);
        }));
        
        FadeTk2dSpriteAction closeFadeOutOverlayAction = new FadeTk2dSpriteAction(closeFadeOutOverlayState, "SystemTime");
        closeFadeOutOverlayAction.Init(overlaySprite, 1, 0, FADE_DURATION, FINISHED);
        closeFadeOutOverlayState.AddAction(closeFadeOutOverlayAction);
        
        popLockLayerState.AddAction(new FsmDelegateAction(popLockLayerState,
            delegate(FsmState owner)
        {
            // Clean up the closed lock layer.
            InputLayerSystem.GetInstance().PopLockLayer();
            
            // Pops the lock layer pushed when closing began, before Closed hides the view and
            // posts ShopClosed.
            owner.SendEvent(FINISHED);
        }));
        
        // Transitions
        closedState.AddTransition(REQUEST_OPEN, openFadeInOverlayState);
        // Requests are wired only from Closed and Opened; every other step advances on FINISHED,
        // sent either by a fade action or immediately by the Show, Hide and PopLockLayer actions.
        openFadeInOverlayState.AddTransition(FINISHED, showState);
        showState.AddTransition(FINISHED, openFadeOutOverlayState);
        openFadeOutOverlayState.AddTransition(FINISHED, openedState);
        openedState.AddTransition(REQUEST_CLOSE, closeFadeInOverlayState);
        closeFadeInOverlayState.AddTransition(FINISHED, hideState);
        hideState.AddTransition(FINISHED, closeFadeOutOverlayState);
        closeFadeOutOverlayState.AddTransition(FINISHED, popLockLayerState);
        popLockLayerState.AddTransition(FINISHED, closedState);
        
        this.fsm.Start(CLOSED);
    }
    
    private void Hide()
    {
        this.view.SetActive(false);
    }
    
    private void Show()
    {
        this.view.SetActive(true);
    }
    
    #region NotificationHandler implementation
    
    public string GetNotificationHandlerId()
    {
        return "ShopScreen";
    }
    
    public void HandleNotification(Notification notification)
    {
        switch(notification.GetId())
        {
        case "RequestOpenShop":
            this.fsm.SendEvent(REQUEST_OPEN);
            break;
        case "RequestCloseShop":
            this.fsm.SendEvent(REQUEST_CLOSE);
            break;
        }
    }
    
    #endregion
    
    /// <summary>
    /// Ticking the machine every frame is what lets the fade actions progress and raise FINISHED.
    /// </summary>
    private void Update()
    {
        this.fsm.Update();
    }
}

/*
 * Steps through comic pages with a state machine, fading each page in and out, then fades in a
 * cover sprite and either posts a configured notification or requests a level load. StartComics
 * resets the index and moves the machine from Idle into Next. MoveToNext, MoveToPrevious and Skip
 * only send events, whose effect depends on the transitions declared in PrepareFsm. DoNext and
 * DoPrevious move currentIndex, and the fade states read it through closures, so the index is
 * always updated before a fade state enters. Progress is announced through notifications such as
 * ComicMoved and LastComicReached.
 */
using UnityEngine;
using Common.Fsm;
using Common.Fsm.Action;
using Common;
using Common.Notification;

namespace Game {

public class ComicsBehaviour : MonoBehaviour {

	private const string IDLE = "Idle";
	private const string MOVE_NEXT = "MoveNext";
	private const string MOVE_PREVIOUS = "MovePrevious";
	private const string NO_MORE_COMICS = "NoMoreComics";
	private const string SKIP_COMICS = "SkipComics";
	private const string FINISHED = "Finished";

	private const float FADE_DURATION = 0.5f;

	[SerializeField]
	private ComicPage[] pages;
	[SerializeField]
	private tk2dBaseSprite coverSprite;

	[SerializeField]
	private string notificationOnFinish;
	[SerializeField]
	private bool postFadeOutToGameplay = true;

	/// <summary>
	/// Stored by StartComics and used only when notificationOnFinish is empty.
	/// </summary>
	private int levelToLoad;
	/// <summary>
	/// -1 means no page shown yet; DoNext increments before use, so the first page is index 0, and
	/// HideCurrentIfValid skips the out-of-range value.
	/// </summary>
	private int currentIndex = -1;

	private Fsm fsm;

	/// <summary>
	/// All pages start hidden, so each one appears only when its fade-in state shows it.
	/// </summary>
	private void Awake() {
		Assertion.Assert(pages.Length > 0);
		Assertion.AssertNotNull(coverSprite);
		for(int i = 0; i < pages.Length; i++) {
			pages[i].Hide();
		}
		PrepareFsm();
	}

	public void StartComics(int levelToLoad) {
		this.levelToLoad = levelToLoad;
		// Resetting to -1 lets the comics be replayed from the first page.
		currentIndex = -1;
		fsm.Start(IDLE);
		// Idle's only transition is MoveNext to Next, which runs DoNext and advances to page 0.
		fsm.SendEvent(MOVE_NEXT);
	}

	private void PrepareFsm() {
		fsm = new Fsm("ComicBehaviour");
		FsmState idle = fsm.AddState(IDLE);
		FsmState next = fsm.AddState("Next");
		FsmState previous = fsm.AddState("Previous");
		FsmState fadeInCurrent = fsm.AddState("FadeInCurrent");
		FsmState fadeToNext = fsm.AddState("FadeToNext");
		FsmState fadeToPrevious = fsm.AddState("FadeToPrevious");
		FsmState fadeInCover = fsm.AddState("FadeInCover");
		FsmState loadLevel = fsm.AddState("LoadLevel");

		// Next
		FsmDelegateAction doNext = new FsmDelegateAction(next, DoNext);
		next.AddAction(doNext);

		// Previous
		FsmDelegateAction doPrevious = new FsmDelegateAction(previous, DoPrevious);
		previous.AddAction(doPrevious);

		// Fade in current
		FadeTk2dSpriteAction fadeInComic = new FadeTk2dSpriteAction(fadeInCurrent, "SystemTime");
		FadeTk2dSpriteAction fadeInPanel = new FadeTk2dSpriteAction(fadeInCurrent, "SystemTime");
		FadeTk2dTextMeshAction fadeInTextMesh = new FadeTk2dTextMeshAction(fadeInCurrent, "SystemTime");

		// Runs when FadeInCurrent enters, reading currentIndex as DoNext or DoPrevious left it,
		// and points the three fades at that page from 0 to 1. No finish event is passed here, and
		// this state leaves only on MoveNext, MovePrevious or SkipComics, so it waits for input.
		FsmDelegateAction fadeInCurrentDelegateAction = new FsmDelegateAction(fadeInCurrent, delegate(FsmState owner) {
			ComicPage currentPage = pages[currentIndex];
			currentPage.Show();
			fadeInTextMesh.Init(currentPage.TextMesh, 0.0f, 1.0f, FADE_DURATION);
			fadeInPanel.Init(currentPage.TextPanelSprite, 0.0f, 1.0f, FADE_DURATION);
			fadeInComic.Init(currentPage.ComicSprite, 0.0f, 1.0f, FADE_DURATION);
		});
		// The delegate is added ahead of the fade actions it initialises.
		fadeInCurrent.AddAction(fadeInCurrentDelegateAction);
		fadeInCurrent.AddAction(fadeInTextMesh);
		fadeInCurrent.AddAction(fadeInPanel);
		fadeInCurrent.AddAction(fadeInComic);

		// Fade to next
		AddFadeOutActions(fadeToNext);
		// Both directions use the same fade-out; only their FINISHED targets differ, Next versus
		// Previous.
		AddFadeOutActions(fadeToPrevious);

		// Fade in cover
		FadeTk2dSpriteAction fadeInCoverAction = new FadeTk2dSpriteAction(fadeInCover, "SystemTime");
		// Passing FINISHED lets the end of the cover fade move the machine to LoadLevel.
		fadeInCoverAction.Init(coverSprite, 0.0f, 1.0f, FADE_DURATION, FINISHED);
		fadeInCover.AddAction(fadeInCoverAction);

		// Posts FadeOutToGamePlayStarted as the cover fades in, unless postFadeOutToGameplay is
		// turned off in the inspector.
		FsmDelegateAction doFadeOutToGamePlay = new FsmDelegateAction(fadeInCover, delegate(FsmState owner) {
			if(postFadeOutToGameplay) {
				NotificationSystem.GetInstance().Post("FadeOutToGamePlayStarted");
			}
		});
		fadeInCover.AddAction(doFadeOutToGamePlay);

		// Load level
		FsmDelegateAction loadNextLevel = new FsmDelegateAction(loadLevel, delegate(FsmState owner) {
			NotificationSystem.GetInstance().Post("ComicsWillLoadLevel");
			OnComicsFinished();
		});
		loadLevel.AddAction(loadNextLevel);

		// Transitions
		// Idle
		idle.AddTransition(MOVE_NEXT, next);

		// Next
		next.AddTransition(NO_MORE_COMICS, fadeInCover);
		// DoNext sends FINISHED for a valid page and NoMoreComics past the last one, so a single
		// step picks between page and cover.
		next.AddTransition(FINISHED, fadeInCurrent);

		// Fade in current
		fadeInCurrent.AddTransition(MOVE_NEXT, fadeToNext);
		fadeInCurrent.AddTransition(MOVE_PREVIOUS, fadeToPrevious);
		// Skip jumps to the cover from a page or a fade-out; Idle, Next and Previous have no
		// SkipComics transition.
		fadeInCurrent.AddTransition(SKIP_COMICS, fadeInCover);

		// Fade to next
		fadeToNext.AddTransition(FINISHED, next);
		fadeToNext.AddTransition(SKIP_COMICS, fadeInCover);

		// Fade to previous
		fadeToPrevious.AddTransition(FINISHED, previous);
		fadeToPrevious.AddTransition(SKIP_COMICS, fadeInCover);

		// Previous
		previous.AddTransition(FINISHED, fadeInCurrent);

		// Fade in cover
		fadeInCover.AddTransition(FINISHED, loadLevel);
	}

	/// <summary>
	/// A non-empty notificationOnFinish replaces the level load; either way the object is
	/// deactivated, which also stops Update from driving the machine.
	/// </summary>
	private void OnComicsFinished() {
		if(string.IsNullOrEmpty(notificationOnFinish)) {
			LoadLevel();
		} else {
			NotificationSystem.GetInstance().Post(notificationOnFinish);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// SetCurrentLevel carrying LevelNumber is posted before RequestLoadLevel, so the level is set
	/// before the load is requested.
	/// </summary>
	private void LoadLevel() {
		NotificationInstance instance = NotificationSystem.GetInstance().Start("SetCurrentLevel");
		instance.AddParameter("LevelNumber", levelToLoad);
		NotificationSystem.GetInstance().Post(instance);
		NotificationSystem.GetInstance().Post("RequestLoadLevel");
	}

	/// <summary>
	/// With three pages, successive calls take currentIndex from -1 to 0, 1 and 2, posting
	/// ComicMoved each time; a fourth makes it 3, posts LastComicReached and heads for the cover,
	/// leaving the index at pages.Length.
	/// </summary>
	private void DoNext(FsmState owner) {
		HideCurrentIfValid();
		currentIndex++;
		if(currentIndex >= pages.Length) {
			NotificationSystem.GetInstance().Post("LastComicReached");
			owner.SendEvent(NO_MORE_COMICS);
			return;
		}
		NotificationSystem.GetInstance().Post("ComicMoved");
		owner.SendEvent(FINISHED);
	}

	/// <summary>
	/// Reached only through FadeToPrevious; the assertion requires that the reader is not already
	/// on page 0, which ComicsController relies on HasPrevious to keep.
	/// </summary>
	private void DoPrevious(FsmState owner) {
		HideCurrentIfValid();
		currentIndex--;
		Assertion.Assert(0 <= currentIndex && currentIndex < pages.Length);
		NotificationSystem.GetInstance().Post("ComicMoved");
		owner.SendEvent(FINISHED);
	}

	private void HideCurrentIfValid() {
		if(0 <= currentIndex && currentIndex < pages.Length) {
			pages[currentIndex].Hide();
		}
	}

	private void AddFadeOutActions(FsmState state) {
		FadeTk2dSpriteAction fadeOutComic = new FadeTk2dSpriteAction(state, "SystemTime");
		FadeTk2dSpriteAction fadeOutPanel = new FadeTk2dSpriteAction(state, "SystemTime");
		FadeTk2dTextMeshAction fadeOutTextMesh = new FadeTk2dTextMeshAction(state, "SystemTime");

		// The page is shown and faded from 1 to 0; only the comic sprite fade carries FINISHED, so
		// the state leaves when that fade ends.
		FsmDelegateAction fadeToDelegateAction = new FsmDelegateAction(state, delegate(FsmState owner) {
			ComicPage currentPage = pages[currentIndex];
			currentPage.Show();
			fadeOutTextMesh.Init(currentPage.TextMesh, 1.0f, 0.0f, FADE_DURATION);
			fadeOutPanel.Init(currentPage.TextPanelSprite, 1.0f, 0.0f, FADE_DURATION);
			fadeOutComic.Init(currentPage.ComicSprite, 1.0f, 0.0f, FADE_DURATION, FINISHED);
		});
		state.AddAction(fadeToDelegateAction);
		state.AddAction(fadeOutTextMesh);
		state.AddAction(fadeOutPanel);
		state.AddAction(fadeOutComic);
	}

	/// <summary>
	/// False on page 0 and before the first page (-1), true from the second page on.
	/// </summary>
	public bool HasPrevious() {
		return currentIndex > 0;
	}

	private void Update() {
		fsm.Update();
	}

	public void MoveToNext() {
		fsm.SendEvent(MOVE_NEXT);
	}

	public void MoveToPrevious() {
		fsm.SendEvent(MOVE_PREVIOUS);
	}

	public void Skip() {
		fsm.SendEvent(SKIP_COMICS);
	}
}

}

using Common.Bt;

/// <summary>
/// Component to trigger the rally setting.
/// </summary>
public class RallySetter : BaseBehaviour {
	private void Awake() {
		BoundedTouchProcessor processor = this.GetRequiredComponent<BoundedTouchProcessor>();
		processor.AddTouchReleasedInsideAction(ChangeToSetRallyInputState);
	}
	
	public void StartSetRally() { ChangeToSetRallyInputState(); }

	/// <summary>
	/// Changes to set rally input state.
	/// </summary>
	private void ChangeToSetRallyInputState() {
		// The building options close before rally setting is activated.
		Game.FrequentNotifications.Post("CloseBuildingOptions");
		Game.FrequentNotifications.Post("ActivateRallySetting");
	}
}

using Common.Math;
using Common.Notification;
using Common.Query;
using Game.Input;

using UnityEngine;

/// <summary>
/// Listener for setting the rally.
/// </summary>
[RequireComponent(typeof(TouchInputProcessor))]
public class RallySetListener : BaseBehaviour, NotificationHandler {
	//==============================
    // Constants
    //==============================
	/// <summary>
	/// The input layer used while setting a rallypoint.
	/// </summary>
	private static readonly string SET_RALLY_INPUT_LAYER = "SetRallyInputLayer";
	
	/// <summary>
	/// The input layer used while confirming the setted rally.
	/// </summary>
	private static readonly string RALLY_CONFIRMATION_INPUT_LAYER = "RallyConfirmationUiInputLayer";

	//==============================
    // Variables
    //==============================
	/// <summary>
	/// The building options.
	/// </summary>
	[SerializeField]
	private BuildingOptions buildingOptions;
	
	/// <summary>
	/// The radius indicator.
	/// </summary>
	[SerializeField]
	private RadiusIndicator radiusIndicator;
	
	/// <summary>
	/// The rally point indicator.
	/// </summary>
	[SerializeField]
	private RallyPointIndicator rallyPointIndicator;
	
	/// <summary>
	/// The wrong rally point.
	/// </summary>
	[SerializeField]
	private WrongRallyPointManager wrongRallyPointManager;
	
	/// <summary>
	/// The rally radius.
	/// </summary>
	private float rallyRadius;
	/// <summary>
	/// The building's position.
	/// </summary>
	private Vector3 buildingPosition;
	
	/// <summary>
	/// The touch input processor.
	/// </summary>
	private TouchInputProcessor touchProcessor;
	
	/// <summary>
	/// The rally points to building.
	/// </summary>
	private bool rallyPointsToBuilding = false;
	
	/// <summary>
	/// The rally position.
	/// </summary>
	private Vector3 rallyPosition;
	
	//==============================
    // Unity interface
    //==============================
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void Awake() {
		touchProcessor = this.GetRequiredComponent<TouchInputProcessor>();
		touchProcessor.SetTouchInputDelegate(ProcessInput);
		
		Assertion.AssertNotNull(buildingOptions);
		
		Assertion.AssertNotNull(radiusIndicator);
		// The radius indicator stays disabled and hidden until rally setting is activated.
		radiusIndicator.enabled = false;
		radiusIndicator.Hide();
		
		Assertion.AssertNotNull(rallyPointIndicator);
		
		Assertion.AssertNotNull(wrongRallyPointManager);
		
		// Handlers are added on both systems and removed from both in OnDestroy.
		NotificationSystem.GetInstance().AddHandler(this);
		Game.FrequentNotifications.AddHandler(this);
	}
	
	/// <summary>
	/// Releases any resource allocated by this instance.
	/// </summary>
	private void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
		Game.FrequentNotifications.RemoveHandler(this);
	}
	
	//==============================
    // NotificationHandler interface
    //==============================
    /// <summary>
    /// Gets the notification handler identifier.
    /// </summary>
    /// <returns>
    /// The notification handler identifier.
    /// </returns>
    public string GetNotificationHandlerId() {
        return "RallySetListener";
    }
    
    /// <summary>
    /// Handles any incoming notification.
    /// </summary>
    public void HandleNotification(Common.Notification.Notification notification) {
        switch (notification.GetId()) {
			case "ActivateRallySetting":
				Activate();
				break;
			// Ending the level also deactivates, so the rally input layers are popped and the
			// indicator hidden.
			case "LevelCompleted":
			case "LevelFailed":
			case "DeactivateRallySetting":
				Deactivate();
				// The indicator is hidden even when Deactivate returns early because the
				// confirmation layer is not on top.
				rallyPointIndicator.Hide();
				break;
		}
	}

	//==============================
    // Private methods
    //==============================
    /// <summary>
    /// Notifies the rally setting confirmation.
    /// </summary>
	private void NotifyRallySettingConfirmation() {
        NotificationInstance instance = NotificationInstance.Borrow("SetRallyEnded");
        instance.AddParameter("BuildingId", buildingOptions.OpenerBuilding.BuildingId);
		instance.AddParameter("Position", buildingOptions.OpenerBuilding.transform.position);
		
		instance.AddParameter("RallyPointsToBuilding", rallyPointsToBuilding);
		instance.AddParameter("RallyPosition", rallyPosition);

		NotificationSystem.GetInstance().Post(instance);
	}
	
	/// <summary>
    /// Activates the rally radius indicator.
    /// </summary>
	private void Activate() {
		// The two layers are pushed with the confirmation layer on top. Deactivate checks for that
		// layer and pops them in reverse order.
		InputLayerSystem.GetInstance().Push(SET_RALLY_INPUT_LAYER);
		InputLayerSystem.GetInstance().Push(RALLY_CONFIRMATION_INPUT_LAYER);
		
		// Sets the radius indicator.
		rallyRadius = buildingOptions.OpenerBuilding.RallyRadius;
		
		radiusIndicator.Init(rallyRadius);
		
		// Sets the radius indicator position to be the same as the building position.
		buildingPosition = buildingOptions.OpenerBuilding.SelfTransform.position;
		
		Vector3 pos = buildingPosition;
		// The indicator keeps the building's x and y but sits on the world UI z layer.
		pos.z = Game.ZLayers.WORLD_UI;
		radiusIndicator.SelfTransform.position = pos;
		
		// Indicator behaves like a picker so it actually starts to be rendered after this moment.
		radiusIndicator.enabled = true;
		radiusIndicator.Show();

		// Rally point.
		rallyPointsToBuilding = buildingOptions.OpenerBuilding.RallyPoint.PointsToBuilding;
		// The state is seeded from the building's current rally, so the indicator starts where the
		// rally already is.
		rallyPosition = buildingOptions.OpenerBuilding.RallyPoint.WorldPosition;
		
		rallyPointIndicator.Show();
		Vector3 adjusted = rallyPosition;
		adjusted.z = Game.ZLayers.WORLD_UI;
		rallyPointIndicator.transform.position = adjusted;
		
		NotificationInstance instance = NotificationInstance.Borrow("SetRallyStarted");
        instance.AddParameter("BuildingId", buildingOptions.OpenerBuilding.BuildingId);
		instance.AddParameter("Position", buildingOptions.OpenerBuilding.transform.position);
		
		NotificationSystem.GetInstance().Post(instance);
	}
	
	/// <summary>
    /// Deactivates the rally radius indicator.
    /// </summary>
	private void Deactivate() {
		InputLayerSystem layerSystem = InputLayerSystem.GetInstance();
		
		// Layers are popped only while the confirmation layer is on top. A second Deactivate, for
		// example at level end after a confirmed rally, therefore does nothing, and any layer
		// pushed above is left alone.
		if (!layerSystem.TopLayer().Equals(RALLY_CONFIRMATION_INPUT_LAYER)) {
			return;
		}
		
		// Sets the radius indicator.
		radiusIndicator.enabled = false;
		radiusIndicator.Hide();
		
		layerSystem.Pop(RALLY_CONFIRMATION_INPUT_LAYER);
		layerSystem.Pop(SET_RALLY_INPUT_LAYER);
	}
	
	/// <summary>
	/// Process a raw input from the touch handler.
	/// </summary>
	private void ProcessInput() {
		// Only a release of the primary button or touch is handled.
		if (Input.GetMouseButtonUp(0)) {
			ProcessRallyPosition(touchProcessor.ReferenceCamera.ScreenToWorldPoint(Input.mousePosition));
		}
	}

	/// <summary>
	/// Validates a raw (unsnapped) world position as the rally and applies it, or shows it as wrong.
	/// </summary>
	public void ProcessRallyPosition(Vector3 worldPos) {
		// This call also rewrites rallyPosition and rallyPointsToBuilding, so it has to run
		// before the check below reads them.
		Vector3 finalPos = ProcessRawRally(worldPos);

		// A tap on the building is always accepted. Any other tap must fall within the rally
		// radius, measured on the raw tap and not the snapped tile centre, and must be
		// reachable.
		if (rallyPointsToBuilding || (IsInsideBuildingRallyRadius(worldPos) && IsReachable (worldPos))) {
			rallyPointIndicator.transform.position = finalPos;
			rallyPointIndicator.StartFadeOut ();
			
			Common.Notification.NotificationSystem.GetInstance().Post("ButtonClicked");
			
			// The rally is stored on the building before the confirmation is posted and the
			// layers are popped.
			buildingOptions.OpenerBuilding.SetRallyPoint(rallyPointsToBuilding, rallyPosition);
			NotifyRallySettingConfirmation();
			Deactivate();
		} else {
            // On an invalid tap the layers stay pushed, so the player can tap again.
            NotifyInvalidRally(worldPos);
			wrongRallyPointManager.ShowWrongIndicator(worldPos);
		}
	}
    
    /// <summary>
    /// Notifies the invalid rally.
    /// </summary>
    /// <param name="rawRallyPos">Raw rally position.</param>
    private void NotifyInvalidRally(Vector3 rawRallyPos) {
        NotificationInstance instance = NotificationInstance.Borrow("SetRallyInvalid");
        instance.AddParameter("BuildingId", buildingOptions.OpenerBuilding.BuildingId);
		instance.AddParameter("Position", buildingOptions.OpenerBuilding.transform.position);
		instance.AddParameter("RallyPosition", rawRallyPos);
		
		NotificationSystem.GetInstance().Post(instance);
    }
	
	/// <summary>
	/// Determines whether the specified position falls within the building rally radius.
	/// </summary>
	/// <returns><c>true</c> if is inside building rally radius the specified pos; otherwise, <c>false</c>.</returns>
	/// <param name="pos">The Position.</param>
	private bool IsInsideBuildingRallyRadius(Vector3 pos) {
		// The copy keeps the building position itself untouched when z is zeroed.
		Vector3 adjustedDestination = new Vector3(buildingPosition.x, buildingPosition.y, buildingPosition.z);
		
		// Only x and y count toward the distance.
		pos.z = 0;
		adjustedDestination.z = 0;
		
		// Comparing squared values avoids a square root. With radius 2 and a tap 1.5 away on both
		// x and y, 4.5 exceeds 4, so the tap is outside.
		float squareDistance = (pos - adjustedDestination).sqrMagnitude;
		
		bool isInBounds = Comparison.TolerantLesserThanOrEquals(squareDistance, rallyRadius * rallyRadius);
		
		return isInBounds;
	}
	
	/// <summary>
	/// Determines whether the destination position is reachable.
	/// </summary>
	/// <returns><c>true</c> if is reachable the specified pos; otherwise, <c>false</c>.</returns>
	/// <param name="pos">Position.</param>
	private bool IsReachable(Vector3 pos) {
		// The path query runs first, so the path tile is only requested for positions that have a
		// path.
		IQueryRequest queryRequest = QuerySystem.Start("HasPath");
		queryRequest.AddParameter("WorldPosition", pos);
		
		bool hasPath = QuerySystem.Complete<bool>();
		
		if (!hasPath) {
			return false;
		}
		
		IQueryRequest pathTileRequest = QuerySystem.Start("GetPathTile");
		pathTileRequest.AddParameter("WorldPosition", pos);
		
		PathTile pathTile = QuerySystem.Complete<PathTile>();
		
		// A tile with a path is still rejected when it is marked unpassable.
		return pathTile.PathDescription != Game.Path.PathDescription.UNPASSABLE_PATH.TiledValue;
	}
	
	/// <summary>
	/// Resolves the rally position for the specified raw position, pointing to the building
	/// when the position falls inside of the building boundaries.
	/// </summary>
	/// <returns>The resolved rally position.</returns>
	/// <param name="pos">Position.</param>
	private Vector3 ProcessRawRally(Vector3 pos) {
		// A tap inside the building bounds snaps to the building position. Any other tap snaps to
		// the centre of its tile. Both results are placed on the world UI z layer.
		if (buildingOptions.OpenerBuilding.IsWithinBounds(pos)) {
			rallyPosition = buildingPosition;
			rallyPosition.z = Game.ZLayers.WORLD_UI;
			rallyPointsToBuilding = true;
			return rallyPosition;
		} else {
			IntVector2 tilePos = buildingOptions.OpenerBuilding.Dimension.ResolveWorldToTile(pos);
			rallyPosition = buildingOptions.OpenerBuilding.Dimension.ResolveTileCenterWorldPosition(tilePos);
			rallyPosition.z = Game.ZLayers.WORLD_UI;
			rallyPointsToBuilding = false;
			return rallyPosition;
		}
	}
}

/*
 * Decides each frame whether this object's touch handler should get the pointer. Start merges the
 * single layer name into the list, then finds the layers and the reference camera by game-object
 * name. Update picks the first active layer and asks InputLayerSystem whether another layer claims
 * the pointer position. If none is active or another layer claims the touch, the focus-lost
 * delegate runs; otherwise the touch delegate runs. Each delegate is a single slot, set by its
 * setter.
 */
using Game.Input;
using UnityEngine;

/**
 * This class will specify custom input layers by name and a reference camera by name. Each frame, when one of the
 * layers is active and no other layer responds to the touch position, the delegate is called.
 * 
 */
public class TouchInputProcessor : BaseBehaviour {

	public delegate void TouchInputDelegate();

	[SerializeField]
	private string inputLayerName;

	[SerializeField]
	private System.Collections.Generic.List<string> inputLayerNameList;
	private System.Collections.Generic.List<InputLayer> inputLayerList;

	[SerializeField]
	private string referenceCameraName;
	private Camera referenceCamera;

	// Delegate called
	private TouchInputDelegate touchDelegate;

	// Called when no layer of this processor is active or a higher layer takes the touch
	private TouchInputDelegate focusLostDelegate;

	private InputLayerSystem layerSystem;

	/**
	 * Initialisation methods
	 */
	private void Start() {

		if(!string.IsNullOrEmpty(inputLayerName)) {
			// Appended to the serialized list, so the single name is handled like any other entry.
			inputLayerNameList.Add(inputLayerName);
		}

		inputLayerList = new System.Collections.Generic.List<InputLayer>();

		if(inputLayerNameList != null && inputLayerNameList.Count > 0) {
			foreach(var layerName in inputLayerNameList){
				// Every named layer must exist in the scene.
				InputLayer layer = Utils.GetComponent<InputLayer>(layerName);
				Assertion.AssertNotNull(layer);
				inputLayerList.Add(layer);
			}
		}

		// Null until Start runs, so ReferenceCamera cannot be used before then.
		referenceCamera = Utils.GetComponent<Camera>(referenceCameraName);
		Assertion.AssertNotNull(referenceCamera);

		layerSystem = InputLayerSystem.GetInstance();
	}

	// Update is called once per frame
	private void Update() {

		InputLayer layer = GetActiveLayer();

		// The active layer is passed as the requester, letting the layer system judge the position
		// against that layer's place in the stack.
		if(layer == null || layerSystem.RespondsToTouchPosition(Input.mousePosition, layer)) {
			if (focusLostDelegate != null) {
				focusLostDelegate();
			}
			return;
		}
        
		if (touchDelegate != null) {
			touchDelegate();
		}
	}

	private InputLayer GetActiveLayer() {

		if(inputLayerList == null)
			return null;

		foreach(InputLayer layer in inputLayerList){
			// List order sets priority: the first active layer wins and is the one passed to the
			// layer system.
			if(layer.IsActive)
			{
				return layer;
			}
		}

		return null;
	}

	public void SetTouchInputDelegate(TouchInputDelegate touchDelegate) {
		// Overwrites any earlier delegate rather than adding to it.
		this.touchDelegate = touchDelegate;
	}

	public void SetFocusLostProcess(TouchInputDelegate focusLostDelegate) {
		this.focusLostDelegate = focusLostDelegate;
	}

	public Camera ReferenceCamera {
		get { return referenceCamera; }
	}
}

/*
 * Awake passes the android flag to DestroyIfTrue, which destroys the game object when the flag is
 * true and otherwise leaves it.
 */
using UnityEngine;

public class DestroyOnCertainPlatform : MonoBehaviour {
	
	[SerializeField]
	private bool editor = false;
	[SerializeField]
	private bool standalone = false;
	[SerializeField]
	private bool webPlayer = false;
	[SerializeField]
	private bool iPhone = false;
	[SerializeField]
	private bool android = false;
	[SerializeField]
	private bool blackberry = false;
    [SerializeField]
    private bool windowsPhone8 = false;




	void Awake() {
		DestroyIfTrue(android);
	}

	void DestroyIfTrue(bool flag) {
		if (flag) {
			// Unity defers the actual destruction until the end of the current frame.
			Destroy(gameObject);
		}
	}
}

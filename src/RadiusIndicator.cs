/*
 * Draws a ring of pooled dots at a given radius, placed by local position, and spins its own
 * transform at 45 degrees per second. Each Init kills the previous dots before placing new ones.
 */
using System.Collections.Generic;
using Common.Math;
using UnityEngine;

public class RadiusIndicator : BaseBehaviour
{
	private const string RADIUS_DOT = "RadiusDot";

	private static readonly float DOTS_PER_CIRCUMFERENCE = 7f;
	private static readonly float ROTATION_VELOCITY = 45f; // in degrees

	[SerializeField]
	public float radius;

	private int numDots;
	private List<SwarmItem> dotList;

	private PrefabManager prefabManager;

	private void Awake()
	{
		prefabManager = GetComponent<PrefabManager>();
	}

	public void Init(float radius)
	{
		Clear();

		this.radius = radius;

		float circumference = 2f * Mathf.PI * radius;
		// Seven dots per unit of circumference, truncated: radius 1 gives 6.28 times 7 = 43.98, so
		// 43 dots spaced 360/43, about 8.37 degrees, apart; radius 0 gives no dots.
		numDots = (int)(circumference * DOTS_PER_CIRCUMFERENCE);

		float deltaDegrees = (360f / numDots);
		for (int i = 0; i < numDots; i++) {
			GameObject instance = prefabManager.Request(RADIUS_DOT);
			float angle = deltaDegrees * i;
			Vector3 pos;
			pos.x = Mathf.Cos(angle * Mathf.Deg2Rad) * radius;
			pos.y = Mathf.Sin(angle * Mathf.Deg2Rad) * radius;
			pos.z = 0f;
			instance.transform.localPosition = pos;

			DotList.Add(instance.GetComponent<SwarmItem>());
		}
	}

	public void Show()
	{
		Utils.ShowObject(gameObject, true);
	}

	public void Hide()
	{
		Utils.HideObject(gameObject, true);
	}

	private void Clear()
	{
		foreach (SwarmItem dot in DotList) {
			dot.Kill();
		}

		DotList.Clear();
	}

	/// <summary>
	/// Created lazily so that Clear works even before the first Init.
	/// </summary>
	private List<SwarmItem> DotList {
		get {
			if (dotList == null) {
				dotList = new List<SwarmItem>();
			}
			return dotList;
		}
	}

	private void Update()
	{
		SelfTransform.Rotate(Vector3.forward * (Time.deltaTime * ROTATION_VELOCITY));
	}
}

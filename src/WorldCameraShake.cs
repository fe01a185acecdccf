/*
 * Shakes this object's local position around its parent mount with Perlin noise for a timed
 * interval, started either by the S key or by a notification whose id matches a configured
 * ShakeParams entry. Awake builds an id-to-params map and registers with
 * Game.FrequentNotifications, and OnDestroy unregisters. HandleNotification looks up the params
 * and may start a shake. Update then drives the noise offset until the countdown elapses, or eases
 * the offset back to zero while idle.
 */
using System.Collections.Generic;
using Common;
using Common.Notification;
using Common.Time;
using UnityEngine;

public class WorldCameraShake : BaseBehaviour, NotificationHandler {
    [SerializeField]
    private Camera referenceCamera;

    [SerializeField]
    private List<Game.ShakeParams> shakeParameters;

    [SerializeField]
    private float shakeDuration = 0.1f;

    [SerializeField]
    private Vector2 range = new Vector2(1f, 1f);

    [SerializeField]
    private float velocity = 2f;

    private Transform mountTransform;

    private bool shaking;

    private TimeReference timeReference;

    private CountdownTimer timer;

    private Dictionary<string, Game.ShakeParams> shakeParameterMap;

    private void Awake() {
        mountTransform = this.SelfTransform.parent;
        Assertion.AssertNotNull(mountTransform);
        Assertion.AssertNotNull(referenceCamera);
        timeReference = TimeReferencePool.GetInstance().Get("WorldTime");
        timer = new CountdownTimer(shakeDuration, timeReference);
        shaking = false;
        Assertion.Assert(shakeParameters.Count > 0);
        shakeParameterMap = new Dictionary<string, Game.ShakeParams>();
        for (int i = 0; i < shakeParameters.Count; i++) {
            var shakeParams = shakeParameters[i];
            // If two entries share a NotificationId, the later one overwrites the earlier.
            shakeParameterMap[shakeParams.NotificationId] = shakeParams;
        }
        Game.FrequentNotifications.AddHandler(this);
    }

    private void OnDestroy() {
        Game.FrequentNotifications.RemoveHandler(this);
    }

    private void Update() {
        if (shaking) {
            UpdateShake();
        } else {
            // While idle, each frame halves the remaining offset, so an x of 0.4 becomes 0.2 and
            // then 0.1, easing the view back onto the mount.
            this.SelfTransform.localPosition = Vector3.Lerp(this.SelfTransform.localPosition, VectorUtils.ZERO, 0.5f);
            if (Input.GetKeyDown(KeyCode.S)) {
                StartShake();
            }
        }
    }

    private void UpdateShake() {
        timer.Update();
        if (Comparison.TolerantEquals(timeReference.TimeScale, 0f)) {
            // Do not shake when time is stopped.
            return;
        }
        if (timer.HasElapsed()) {
            this.SelfTransform.localPosition = VectorUtils.ZERO;
            shaking = false;
            return;
        }

        var localPosition = this.SelfTransform.localPosition;
        
        var shakeTime = Time.time * this.velocity;
        // Subtracting half the range centres the noise on zero, so with a range of 1 the offset
        // spans roughly -0.5 to 0.5. Sampling x and y along different noise axes makes the two
        // axes move independently, and velocity sets how quickly the noise is traversed.
        localPosition.x = this.range.x * Mathf.PerlinNoise(shakeTime, 0f) - this.range.x * 0.5f;
        localPosition.y = this.range.y * Mathf.PerlinNoise(0f, shakeTime) - this.range.y * 0.5f;
        this.SelfTransform.localPosition = localPosition;
    }

    private void StartShake() {
        // Keeps whatever range and velocity were set in the inspector or by the last
        // notification-triggered shake.
        timer.Reset(shakeDuration);
        this.shaking = true;
    }

    private void StartShake(Game.ShakeParams shakeParams,
                            Notification notification) {
        // Skips the shake when the "Position" parameter's viewport point falls outside 0 to 1 on
        // either axis.
        if (shakeParams.ShakeOnlyIfVisible) {
            var position = notification.GetParameter<Vector3>("Position");
            var viewportPosition = referenceCamera.WorldToViewportPoint(position);
            if (viewportPosition.x < 0f || viewportPosition.x > 1f) {
                return;
            }
            if (viewportPosition.y < 0f || viewportPosition.y > 1f) {
                return;
            }
        }
        // Sets the same range on both axes and keeps it for later keyboard-started shakes.
        timer.Reset(shakeParams.Duration);
        this.range.x = shakeParams.Range;
        this.range.y = shakeParams.Range;
        this.velocity = shakeParams.Velocity;
        this.shaking = true;
    }

    public string GetNotificationHandlerId() {
        return "WorldCameraShake";
    }

    public void HandleNotification(Notification notification) {
        Game.ShakeParams shakeParams = null;
        if (shakeParameterMap.TryGetValue(notification.GetId(), out shakeParams)) {
            StartShake(shakeParams, notification);
        }
    }
}

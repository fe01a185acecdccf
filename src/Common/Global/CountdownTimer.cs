/*
 * Accumulates a time reference's DeltaTime on each Update and compares the total with a countdown
 * time; callers Reset, call Update once per frame, then read HasElapsed or GetRatio.
 */
using Common.Time;

/// <summary>Counts the time of a time reference up to a countdown time.</summary>
public class CountdownTimer {
    private readonly TimeReference timeReference;
    private float countdownTime;
    private float elapsed;

    public CountdownTimer(float countdownTime) : this(countdownTime, TimeReferencePool.GetInstance().GetDefault()) {
    }

    public CountdownTimer(float countdownTime, string timeReferenceName)
        : this(countdownTime, TimeReferencePool.GetInstance().Get(timeReferenceName)) {
        // Runs after the chained constructor, so it checks the looked-up reference now in the
        // field; an unknown name gives null.
        Assertion.AssertNotNull(timeReference, "time reference " + timeReferenceName);
    }

    public CountdownTimer(float countdownTime, TimeReference timeReference) {
        this.timeReference = timeReference;
        this.countdownTime = countdownTime;
    }

    public void Update() {
        elapsed += timeReference.DeltaTime;
    }

    public bool HasElapsed() {
        // A countdown of 0 or less counts as elapsed even before any Update.
        return elapsed >= countdownTime;
    }

    public void Reset() {
        elapsed = 0;
    }

    public void Reset(float countdownTime) {
        this.countdownTime = countdownTime;
        elapsed = 0;
    }

    public float GetRatio() {
        if (countdownTime <= 0) {
            return 1;
        }
        // With a countdown of 2, elapsed 0.5 gives 0.25 and elapsed 3 gives 1.5, clamped to 1.
        return Utils.Clamp(elapsed / countdownTime, 0, 1);
    }
}

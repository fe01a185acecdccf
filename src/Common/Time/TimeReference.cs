namespace Common.Time {
    /// <summary>A scalable time source; its DeltaTime is the engine's frame time times TimeScale.</summary>
    public class TimeReference {
        // The pool's default follows the engine's scaled time; named references its unscaled time.
        private readonly bool followsGlobalTime;
        private float timeScale = 1;

        internal TimeReference(bool followsGlobalTime) {
            this.followsGlobalTime = followsGlobalTime;
        }

        public bool AffectsGlobalTimeScale { get; set; }

        public float TimeScale {
            get { return timeScale; }
            set {
                timeScale = value;
                if (AffectsGlobalTimeScale) {
                    UnityEngine.Time.timeScale = value;
                }
            }
        }

        public float DeltaTime {
            get {
                float delta = followsGlobalTime ? UnityEngine.Time.deltaTime : UnityEngine.Time.unscaledDeltaTime;
                return delta * timeScale;
            }
        }
    }
}

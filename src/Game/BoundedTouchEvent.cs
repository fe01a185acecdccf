namespace Game {
    /// <summary>The touch events of a BoundedTouchProcessor, as a scene names them.</summary>
    public enum BoundedTouchEvent {
        TOUCHED_INSIDE, TOUCHED_MOVED_OUTSIDE, TOUCH_RELEASED_INSIDE, TOUCH_RELEASED_OUTSIDE
    }
}

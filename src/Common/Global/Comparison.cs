/// <summary>Float comparisons that treat values within a small epsilon as equal.</summary>
public static class Comparison {
    private const float EPSILON = 0.0001f;

    public static bool TolerantEquals(float a, float b) {
        return System.Math.Abs(a - b) <= EPSILON;
    }

    public static bool TolerantLesserThanOrEquals(float a, float b) {
        return a < b || TolerantEquals(a, b);
    }

    public static bool TolerantGreaterThanOrEquals(float a, float b) {
        return a > b || TolerantEquals(a, b);
    }
}

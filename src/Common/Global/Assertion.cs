using System;

/// <summary>Fail-fast checks: a failed one logs the message and throws.</summary>
public static class Assertion {

    public static void Assert(bool condition) {
        Assert(condition, "Assertion failed");
    }

    public static void Assert(bool condition, string message) {
        if (!condition) {
            Fail(message);
        }
    }

    public static void AssertNotNull(object obj) {
        AssertNotNull(obj, "object");
    }

    // A destroyed UnityEngine.Object compares equal to null, so it counts as null here.
    public static void AssertNotNull(object obj, string name) {
        if (obj == null || (obj is UnityEngine.Object unityObject && unityObject == null)) {
            Fail(name + " should not be null");
        }
    }

    public static void AssertNotEmpty(string text) {
        AssertNotEmpty(text, "string");
    }

    public static void AssertNotEmpty(string text, string name) {
        if (string.IsNullOrEmpty(text)) {
            Fail(name + " should not be empty");
        }
    }

    private static void Fail(string message) {
        UnityEngine.Debug.LogError(message);
        throw new Exception(message);
    }
}

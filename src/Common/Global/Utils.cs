/*
 * Static helpers: find a component on an active scene object by name, optionally asserting that it
 * exists, switch Renderer components to show or hide an object, and clamp a float.
 */
using UnityEngine;

/// <summary>Scene look-ups by object name, and showing or hiding an object's renderers.</summary>
public static class Utils {

    public static T GetComponent<T>(string gameObjectName) where T : Component {
        // GameObject.Find only sees active objects, so an inactive or missing object gives null.
        GameObject go = GameObject.Find(gameObjectName);
        if (go == null) {
            return null;
        }
        return go.GetComponent<T>();
    }

    public static T GetRequiredComponent<T>(string gameObjectName) where T : Component {
        T component = GetComponent<T>(gameObjectName);
        Assertion.AssertNotNull(component, typeof(T).Name + " on " + gameObjectName);
        return component;
    }

    public static void ShowObject(GameObject go, bool recursive) {
        SetRenderersEnabled(go, recursive, true);
    }

    public static void HideObject(GameObject go, bool recursive) {
        SetRenderersEnabled(go, recursive, false);
    }

    // The object stays active, so its behaviours keep updating while hidden.
    private static void SetRenderersEnabled(GameObject go, bool recursive, bool enabled) {
        // The true argument includes renderers on inactive children, so their flag is set too.
        Renderer[] renderers = recursive ? go.GetComponentsInChildren<Renderer>(true) : go.GetComponents<Renderer>();
        foreach (Renderer renderer in renderers) {
            renderer.enabled = enabled;
        }
    }

    public static float Clamp(float value, float min, float max) {
        if (value < min) {
            return min;
        }
        // Clamp(1.4, 0, 1) gives 1 and Clamp(-0.2, 0, 1) gives 0.
        return value > max ? max : value;
    }
}

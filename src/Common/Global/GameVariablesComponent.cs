/*
 * Scene component whose Awake makes it the static instance; getters search the inspector list for
 * a key and parse its text.
 */
using System.Globalization;
using UnityEngine;

/// <summary>The game's configuration variables, set as key/value pairs in the inspector.</summary>
public class GameVariablesComponent : MonoBehaviour {

    [System.Serializable]
    public class Variable {
        public string key;
        public string value;
    }

    [SerializeField]
    private Variable[] variables;

    private static GameVariablesComponent instance;

    public static GameVariablesComponent GetInstance() {
        return instance;
    }

    private void Awake() {
        // The latest Awake wins, and GetInstance returns null before any has run.
        instance = this;
    }

    public bool GetAsBool(string key) {
        return bool.Parse(GetAsString(key));
    }

    public int GetAsInt(string key) {
        // Invariant culture makes a value such as "1.5" parse the same on every device locale.
        return int.Parse(GetAsString(key), CultureInfo.InvariantCulture);
    }

    public float GetAsFloat(string key) {
        return float.Parse(GetAsString(key), CultureInfo.InvariantCulture);
    }

    public string GetAsString(string key) {
        // Linear search; with duplicate keys the first entry wins.
        foreach (Variable variable in variables) {
            if (variable.key == key) {
                return variable.value;
            }
        }
        Assertion.Assert(false, "No game variable named " + key);
        // If the assertion lets execution continue, null is returned and the typed getters' Parse
        // calls throw on it.
        return null;
    }
}

// Stand-in for the Unity engine's runtime services (Time, Input fed by the host, Screen, Application, SystemInfo,
// Debug to the console, Resources read from the game's Resources folder, TextAsset, AudioClip, AudioSource, LayerMask).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt) {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset() {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1;
        }
    }

    public enum KeyCode {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, F1, F2, F3, F4
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>Mouse (button 0), keys and axes as the host set them for the current frame.</summary>
    public static class Input {
        internal static bool held, wasHeld, down, up;
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }

        internal static void BeginFrame() {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            keysDown.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void EndFrame() {
            keysDown.Clear();
            axes.Clear();
        }

        internal static void Reset() {
            held = wasHeld = down = up = false;
            pressed.Clear();
            keysDown.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen {
        public static int width { get; internal set; } = 320;
        public static int height { get; internal set; } = 480;
        public static bool fullScreen { get; set; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer }

    public static class Application {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isWebPlayer { get { return platform == RuntimePlatform.WebGLPlayer; } }

        /// <summary>Would run the script in the hosting web page; there is none, so the host keeps it (EngineHost.ExternalEvals) and prints it.</summary>
        public static void ExternalEval(string script) {
            EngineHost.ExternalEvals.Add(script);
            Debug.Log("eval " + script);
        }

        /// <summary>Would add the named scene's objects; the host has built every scene already, so it keeps the name (EngineHost.LoadedLevels) and prints it.</summary>
        public static void LoadLevelAdditive(string name) {
            EngineHost.LoadedLevels.Add(name);
            Debug.Log("load " + name);
        }

        /// <summary>Ends the host's frame loop.</summary>
        public static void Quit() { EngineHost.QuitRequested = true; }

        /// <summary>The folder where the game keeps its files between runs.</summary>
        public static string persistentDataPath { get { return Directory.CreateDirectory(EngineHost.DataFolder).FullName; } }
    }

    public static class SystemInfo {
        public static string deviceModel { get { return Environment.OSVersion.ToString(); } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public class TextAsset : Object {
        private readonly string content;

        internal TextAsset(string name, string text) {
            this.name = name;
            content = text;
        }

        public string text { get { return content; } }
    }

    public class AudioClip : Object {
        private readonly float clipLength;

        internal AudioClip(string name, float length) {
            this.name = name;
            clipLength = length;
        }

        public float length { get { return clipLength; } }
    }

    /// <summary>Plays nothing: it keeps the clip and volume and prints what it is asked to play.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;

        public void Play() { Debug.Log("sound " + clip.name + " at volume " + volume); }
    }

    /// <summary>Loads the files shipped in the game's Resources folder (copied beside the program).</summary>
    public static class Resources {
        public static Object Load(string path, Type systemTypeInstance) {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string directory = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(directory)) return null;
            foreach (string file in Directory.GetFiles(directory, Path.GetFileName(basePath) + ".*")) {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(basePath)) {
                    return new TextAsset(Path.GetFileName(basePath), File.ReadAllText(file));
                }
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload) {}
    }

    /// <summary>The project's layers: the built-in ones and the game's "Minimap" layer.</summary>
    public static class LayerMask {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Minimap" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
    }
}

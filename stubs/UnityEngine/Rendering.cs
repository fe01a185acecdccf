// Stand-in for the Unity engine's camera, renderers, particles, colliders and debug drawing. Nothing is drawn:
// renderers and particle systems keep their state, the orthographic camera maps screen and world points; the
// immediate-mode GUI keeps its shown text for the host, and its controls take what the host types, ticks and presses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        [SerializeField] private float m_OrthographicSize = 5;
        [SerializeField] private Rect m_Rect = new Rect(0, 0, 1, 1);

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }
        public float aspect { get { return pixelWidth / pixelHeight; } }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float vx = (position.x - rect.x * Screen.width) / pixelWidth;
            float vy = (position.y - rect.y * Screen.height) / pixelHeight;
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (vx * 2 - 1) * orthographicSize * aspect, eye.y + (vy * 2 - 1) * orthographicSize, eye.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / (orthographicSize * aspect) * 0.5f + 0.5f,
                (position.y - eye.y) / orthographicSize * 0.5f + 0.5f, position.z - eye.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position), Vector3.forward); }
    }

    public class Renderer : Component {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class MeshRenderer : Renderer {}

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
        /// <summary>
        /// withChildren is ignored here. In Unity, true also stops the child particle systems.
        /// </summary>
        public void Stop(bool withChildren) { Stop(); }
        public void Pause() { isPaused = true; }
        /// <summary>
        /// Clear does nothing here, while Unity removes the particles that are alive.
        /// </summary>
        public void Clear() {}
    }

    /// <summary>Colliders give world bounds (an axis-aligned box); a ray hits when it passes through them in XY.</summary>
    public abstract class Collider : Component {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public abstract Bounds bounds { get; }

        /// <summary>
        /// maxDistance and the ray's direction are ignored here, unlike Unity. Only the origin's X
        /// and Y are tested against the bounds.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            Bounds b = bounds;
            Vector3 p = ray.origin;
            hitInfo = new RaycastHit { point = new Vector3(p.x, p.y, b.min.z) };
            return enabled && p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
        }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds {
            get {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))) * 2;
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r));
            }
        }
    }

    public static class Gizmos {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) {}
        public static void DrawCube(Vector3 center, Vector3 size) {}
        public static void DrawWireCube(Vector3 center, Vector3 size) {}
        public static void DrawWireSphere(Vector3 center, float radius) {}
    }

    public sealed class GUILayoutOption {}

    public static class GUI {
        /// <summary>
        /// The position rect is ignored here, unlike Unity, which places the button there and
        /// hit-tests it there. This button only answers the host pressing its text.
        /// </summary>
        public static bool Button(Rect position, string text) { return GUILayout.Button(text); }
    }

    public static class GUILayout {
        /// <summary>
        /// These options ignore their sizes, unlike Unity, where they constrain the layout.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption(); }
        internal static string pressed;
        internal static readonly Dictionary<string, string> typed = new Dictionary<string, string>();
        internal static readonly HashSet<string> ticked = new HashSet<string>();
        /// <summary>The labels shown in each open layout group, the outermost first.</summary>
        internal static readonly List<List<string>> groups = new List<List<string>> { new List<string>() };

        public static bool Button(string text, params GUILayoutOption[] options) {
            if (text != pressed) return false;
            pressed = null;
            return true;
        }
        public static void Label(string text, params GUILayoutOption[] options) { EngineHost.GuiText.Add(text); groups[^1].Add(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return ticked.Remove(Name(text)) != value; }
        public static string TextField(string text, params GUILayoutOption[] options) { return typed.Remove(Name(""), out string t) ? t : text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { EngineHost.GuiText.Add(text); return text; }
        public static void Space(float pixels) {}
        public static void BeginVertical(params GUILayoutOption[] options) { groups.Add(new List<string>()); }
        public static void EndVertical() { EndGroup(); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { groups.Add(new List<string>()); }
        public static void EndHorizontal() { EndGroup(); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { groups.Add(new List<string>()); return scrollPosition; }
        public static void EndScrollView() { EndGroup(); }

        static void EndGroup() { if (groups.Count > 1) groups.RemoveAt(groups.Count - 1); }

        /// <summary>
        /// A text field's or toggle's name for the host: the labels shown before it in the innermost open group
        /// that has shown one, then its own text, spaces trimmed ("Target Total Value: -", "Exception Set Critter").
        /// </summary>
        static string Name(string text) {
            List<string> labels = groups.FindLast(g => g.Count > 0) ?? new List<string>();
            return string.Join(" ", string.Join(" ", labels.Append(text)).Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {}

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute {}

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public RequireComponent(Type requiredComponent) {}
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute {}

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute {
        public ContextMenu(string itemName) {}
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute {
        public TooltipAttribute(string tooltip) {}
    }
}

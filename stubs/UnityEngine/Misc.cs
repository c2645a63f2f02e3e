// Stand-in for the Unity engine (UnityEngine): input devices, camera, animator, renderer, wind
// zone, gizmos, application, log and the inspector attributes. The keyboard, mouse and screen are
// devices: the host sets their state before each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isPlaying = true;
        /// <summary>The scene builders that the host registers, by level index.</summary>
        public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();

        /// <summary>Destroys the scene and builds the registered level in its place.</summary>
        public static void LoadLevel(int index)
        {
            // Destroys the scene and builds the new level within this call, whereas Unity finishes
            // a scene load only on the next frame; an index that was never registered throws
            // KeyNotFoundException here.
            EngineLoop.DestroyScene();
            levels[index]();
        }
    }

    public enum KeyCode { None, Alpha1, Alpha2, Q, E }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition;

        /// <summary>Host: presses or releases a mouse button, key ("Q") or button ("Jump") for the coming frames.</summary>
        public static void Set(string control, bool down)
        {
            if (down) held.Add(control); else held.Remove(control);
        }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static bool GetMouseButton(int button) { return held.Contains("mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return !held.Contains("mouse" + button) && heldBefore.Contains("mouse" + button); }
        /// <summary>
        /// An unknown button reads false here, whereas Unity throws an ArgumentException for a
        /// button that is not set up in its input manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key.ToString()) && !heldBefore.Contains(key.ToString()); }
        /// <summary>
        /// An axis that was never set reads 0 here, whereas Unity throws an ArgumentException for
        /// an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldBefore.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed numbers that the host may overwrite, whereas Unity's width and height
        /// are read-only properties of the real window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView = 60f;

        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>The ray from the camera through a pixel of the screen (0,0 bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
            // The ray starts at the camera's position, whereas Unity starts it on the near
            // clipping plane; this stub also always projects in perspective.
            return new Ray(transform.position, transform.TransformDirection(local));
        }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string tag;

        public bool IsTag(string tag) { return this.tag == tag; }
    }

    /// <summary>Keeps its parameters; the host sets the tag of the state that is playing.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
        public string currentStateTag = "";

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        /// <summary>A trigger reads back as a true bool until ResetTrigger.</summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }

        /// <summary>
        /// layerIndex is ignored, so every layer reports the same tag.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { tag = currentStateTag }; }
    }

    public class Mesh : Object { }

    /// <summary>Keeps each blend shape's weight.</summary>
    public class SkinnedMeshRenderer : Component
    {
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
        public float GetBlendShapeWeight(int index) { return weights.TryGetValue(index, out float v) ? v : 0f; }
    }

    public enum WindZoneMode { Directional, Spherical }

    public class WindZone : Component
    {
        public WindZoneMode mode = WindZoneMode.Directional;
        public float windMain = 1f;
        public float windTurbulence = 1f;
        public float windPulseFrequency = 0.5f;
        public float windPulseMagnitude = 0.5f;
        public float radius = 20f;
    }

    /// <summary>Prints each shape drawn: kind, position, size and colour.</summary>
    public static class Gizmos
    {
        public static Color color = Color.red;

        public static void DrawLine(Vector3 from, Vector3 to) { Debug.Log("gizmo line " + from + " to " + to + " " + color); }
        public static void DrawWireSphere(Vector3 center, float radius) { Debug.Log("gizmo wire sphere at " + center + " radius " + radius.ToString("F3") + " " + color); }

        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Debug.Log("gizmo wire mesh " + (mesh == null ? "none" : mesh.name) + " at " + position + " rotation " + rotation + " scale " + scale + " " + color);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class PropertyAttribute : Attribute { }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
}

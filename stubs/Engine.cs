// Stand-in for Unity's engine services (UnityEngine: Time, Debug, Application, Screen, Cursor,
// Input, Random, Animator, Camera, renderers, materials, particles, gizmos and assets). State is
// plain and static; Host resets it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages are kept in these lists rather than shown in a console as in Unity. Only
        /// LogException also writes to standard error.
        /// </summary>
        public static readonly List<string> logs = new List<string>();
        public static readonly List<string> errors = new List<string>();
        public static void Log(object message) => logs.Add(message?.ToString());
        public static void LogWarning(object message) => logs.Add("Warning: " + message);
        public static void LogError(object message) => errors.Add(message?.ToString());
        public static void LogException(Exception e)
        {
            errors.Add(e.ToString());
            Console.Error.WriteLine(e);
        }
    }

    public static class Application
    {
        public static string persistentDataPath;

        /// <summary>Sends OnApplicationQuit to the scene's scripts and marks the application as quit.</summary>
        public static void Quit()
        {
            foreach (GameObject go in Host.Live().ToList()) Host.Message(go, "OnApplicationQuit", null);
            Host.Quit = true;
        }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run draws the same numbers, unlike Unity, which seeds its
        /// generator differently on each start.
        /// </summary>
        internal static System.Random generator = new System.Random(0);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        /// <summary>From the camera through the screen point, by the field of view and the screen size.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2 * pos.x / Screen.width - 1) * tan * aspect, (2 * pos.y / Screen.height - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>The screen pixel of a world point; z is its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((local.x / (local.z * tan * aspect) + 1) * Screen.width / 2, (local.y / (local.z * tan) + 1) * Screen.height / 2, local.z);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }
    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
        public float startWidth, endWidth;
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class ParticleSystem : Component
    {
        float duration = 5;
        public MainModule main => new MainModule(this);
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Sprite : Object { }
    public class Texture2D : Object { }
}

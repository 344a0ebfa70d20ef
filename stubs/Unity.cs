// Stand-in for the Unity engine, which cannot run here: the members the plug-in calls, and Engine,
// the engine's own part (objects, frames, input, what a frame draws), which the example plays.
// It renders nothing: a control drawn is kept as a line of text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Il2CppInterop.Runtime.Injection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None, HideAndDontSave = 61 }

    public enum KeyCode { None, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

    public class Object
    {
        public HideFlags hideFlags { get; set; }

        /// <summary>Takes the object out of its scene, so no unload destroys it.</summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).scene = null;
    }

    public class GameObject : Object
    {
        internal string scene = SceneManager.loaded.LastOrDefault();
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            Engine.Objects.Add(this);
        }

        public string name { get; set; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>The first active object of that name, else null.</summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.activeSelf && o.name == name);

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>Throws for a MonoBehaviour that was not registered in IL2CPP, as the runtime does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(T).IsSubclassOf(typeof(MonoBehaviour)) && !ClassInjector.Registered.Contains(typeof(T)))
                throw new InvalidOperationException($"{typeof(T)} is not registered in IL2CPP");
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component { }

    public class Camera : Component
    {
        /// <summary>The camera of the first active object that has one.</summary>
        public static Camera main => Engine.Objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public float farClipPlane { get; set; } = 1000f;
    }

    public class Terrain : Component
    {
        public int heightmapMaximumLOD { get; set; }

        public float heightmapPixelError { get; set; } = 5f;
    }

    public class Light : Component
    {
        public int cullingMask { get; set; } = -1;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.key == key;
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public record struct Rect(float x, float y, float width, float height);

    public static class GUI
    {
        public static void Box(Rect position, string text) => Engine.Draw("box", text);

        public static void Label(Rect position, string text) => Engine.Draw("label", text);
    }

    public class GUILayoutOption { }

    /// <summary>Lays nothing out; only the controls are kept, in drawing order.</summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }

        public static void EndArea() { }

        public static void BeginVertical() { }

        public static void EndVertical() { }

        public static void BeginHorizontal() { }

        public static void EndHorizontal() { }

        public static void Space(float pixels) { }

        public static void Label(string text) => Engine.Draw("label", text);

        /// <summary>The value given, unless the slider is dragged: then the drag, kept in range.</summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            if (Engine.slides.TryGetValue(Engine.Screen.Count, out float to))
                value = Math.Clamp(to, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
            Engine.Draw("slider", value.ToString(CultureInfo.InvariantCulture));
            return value;
        }

        public static bool Toggle(bool value, string text)
        {
            value ^= Engine.clicks.Contains(Engine.Screen.Count);
            Engine.Draw("toggle", (value ? "[x] " : "[ ] ") + text);
            return value;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            bool clicked = Engine.clicks.Contains(Engine.Screen.Count);
            Engine.Draw("button", text);
            return clicked;
        }

        public static GUILayoutOption ExpandWidth(bool expand) => new();
    }

    /// <summary>
    /// The engine's loop, played by the host: the live objects, one frame, the input for the next
    /// frame, and the controls that the last frame drew, numbered from 0 in drawing order.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> Objects = new();
        public static readonly List<string> Screen = new();
        internal static KeyCode? key;
        internal static readonly HashSet<int> clicks = new();
        internal static readonly Dictionary<int, float> slides = new();

        public static void Key(KeyCode held) => key = held;

        public static void Click(int control) => clicks.Add(control);

        public static void Slide(int control, float value) => slides[control] = value;

        /// <summary>Update, then OnGUI, on the MonoBehaviours of every active object.</summary>
        public static void Frame()
        {
            Call("Update");
            Screen.Clear();
            Call("OnGUI");
            key = null;
            clicks.Clear();
            slides.Clear();
        }

        /// <summary>An exception is printed and the frame goes on, as in Unity.</summary>
        static void Call(string method)
        {
            foreach (var behaviour in Objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                try
                {
                    behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(e.InnerException);
                }
        }

        /// <summary>Keeps a control as its kind and its text as shown, without rich-text tags.</summary>
        internal static void Draw(string kind, string text) => Screen.Add(kind + " " + Regex.Replace(text, "<[^>]*>", "").Replace('\n', ' '));
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string name;

        public bool IsValid() => SceneManager.loaded.Contains(name);
    }

    /// <summary>An object belongs to the scene loaded last when it was made.</summary>
    public static class SceneManager
    {
        internal static readonly List<string> loaded = new();

        public static Scene GetSceneByName(string name) => new Scene { name = name };

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                loaded.ToList().ForEach(UnloadSceneAsync);
            loaded.Add(sceneName);
        }

        /// <summary>Destroys the scene's objects.</summary>
        public static void UnloadSceneAsync(string sceneName)
        {
            loaded.Remove(sceneName);
            Engine.Objects.RemoveAll(o => o.scene == sceneName);
        }
    }
}

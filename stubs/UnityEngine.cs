// Stand-in for the Unity engine (UnityEngine), which can't be had here: only what this project's
// scripts and its console start call. Objects start inactive; the start activates them as a scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T FindFirstObjectByType<T>() where T : Object =>
            GameObject.ActiveComponents().OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        /// <summary>
        /// Unity also requires the component itself to be enabled and the object to be active in
        /// its hierarchy, but this checks only the object's own flag.
        /// </summary>
        public bool isActiveAndEnabled => gameObject.activeSelf;

        public void StartCoroutine(IEnumerator routine)
        {
            // Unlike Unity, which waits on a yielded instruction, this ignores what each step
            // yields and runs the next step on the next RunFrame.
            if (routine.MoveNext()) PlayerLoop.coroutines.Add((this, routine));
        }

        // Calls a lifecycle method (Awake, OnEnable, ...) by name, as the engine does; what it throws is logged.
        internal void Send(string method)
        {
            try { GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> scene = new();
        internal readonly List<Component> components = new();
        /// <summary>
        /// A new object starts inactive here, while in Unity it starts active.
        /// </summary>
        public bool activeSelf { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        // Public UnityEvent fields are made with the component, as the engine's serializer does.
        public T AddComponent<T>() where T : Component, new()
        {
            // Unlike Unity, adding a component to an active object calls neither Awake nor
            // OnEnable.
            T component = new T { gameObject = this };
            foreach (FieldInfo field in typeof(T).GetFields())
                if (field.FieldType.Name.StartsWith("UnityEvent") && field.GetValue(component) == null)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal static IEnumerable<Component> ActiveComponents() => scene.Where(o => o.activeSelf).SelectMany(o => o.components);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (value && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Send("Awake");
                }
                behaviour.Send(value ? "OnEnable" : "OnDisable");
            }
            if (!value) PlayerLoop.coroutines.RemoveAll(c => c.owner.gameObject == this);
        }
    }

    // The engine's frame: Start where due, then one step of each coroutine.
    public static class PlayerLoop
    {
        internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new();

        public static void RunFrame()
        {
            foreach (MonoBehaviour behaviour in GameObject.ActiveComponents().OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.started || !behaviour.gameObject.activeSelf) continue;
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutines.Contains(coroutine)) continue;
                try { if (coroutine.routine.MoveNext()) continue; }
                catch (Exception e) { Debug.LogError(e); }
                coroutines.Remove(coroutine);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color clear => new(0, 0, 0, 0);
        public static Color blue => new(0, 0, 1, 1);
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // Kept as "key=value" lines in the file that PLAYERPREFS_FILE names (by default in the temp folder).
    public static class PlayerPrefs
    {
        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Path.GetTempPath(), "MainMenu.playerprefs");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static int GetInt(string key) => Load().TryGetValue(key, out string value) ? int.Parse(value) : 0;

        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value.ToString();
            File.WriteAllLines(FilePath, prefs.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll() => File.Delete(FilePath);
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Unity shuts the player down, but this only raises quitting.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static string activeSceneName { get; private set; }

        // Ends the current scene's objects; the named scene becomes the active one.
        public static void LoadScene(string sceneName)
        {
            // Unity finishes a load on the next frame and builds the new scene's objects, but here
            // the old objects end at once and none are built.
            foreach (GameObject gameObject in GameObject.scene.ToList()) gameObject.SetActive(false);
            GameObject.scene.Clear();
            activeSceneName = sceneName;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void RemoveListener(Action<T> call) => listeners -= call;
        public void Invoke(T value) => listeners?.Invoke(value);
    }
}

// Stands in for the Unity engine: the player loop, scene loading, time, input and the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: registers scenes, loads them and runs frames.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static bool loading;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene, pendingScene;

        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;

        /// <summary>
        /// Takes every object out, builds the scene, then sends Awake to its objects.
        /// </summary>
        public static void Load(string sceneName)
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            Physics.touching.Clear();
            activeScene = sceneName;
            pendingScene = null;
            loading = true;
            scenes[sceneName]();
            loading = false;
            Awake(0);
        }

        /// <summary>
        /// Makes an object that stays out of the scene, to be copied with Instantiate.
        /// </summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        /// <summary>
        /// One frame: Start where due, FixedUpdate, the physics step, Update, then the end of the frame.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Send("Start");
            Send("FixedUpdate");
            Physics.Step();
            Send("Update");
            doomed.ForEach(o => { o.Kill(); o.transform.Attach(null); });
            doomed.Clear();
            objects.RemoveAll(o => o.destroyed);
            Input.down.Clear();
            if (pendingScene != null)
                Load(pendingScene);
        }

        internal static void Awake(int first)
        {
            int end = objects.Count;
            for (int i = first; i < end; i++)
                if (objects[i].Live)
                    objects[i].Tell("Awake");
        }

        /// <summary>
        /// Start goes once to each enabled behaviour not yet started; other messages only to started ones.
        /// </summary>
        static void Send(string message)
        {
            for (int i = 0; i < objects.Count; i++)
                if (objects[i].Live)
                    foreach (MonoBehaviour b in objects[i].components.OfType<MonoBehaviour>().ToArray())
                        if (b.enabled && b.started != (message == "Start"))
                        {
                            b.started = true;
                            b.Send(message);
                        }
        }

        internal static IEnumerable<T> Live<T>() => objects.Where(o => o.Live).SelectMany(o => o.components.OfType<T>());
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        Space
    }

    /// <summary>
    /// A device stand-in: the host holds keys and axes, the scripts read them.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// True only on the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);

        /// <summary>
        /// Holds a key; it goes down on the next frame unless it was held already.
        /// </summary>
        public static void Hold(KeyCode key)
        {
            if (held.Add(key))
                down.Add(key);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>
        /// Lets go of every key and axis.
        /// </summary>
        public static void Release()
        {
            held.Clear();
            down.Clear();
            axes.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>
        /// Loads at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}

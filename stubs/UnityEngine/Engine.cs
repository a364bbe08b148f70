// Stand-in for the Unity engine's player loop and its static services (UnityEngine: Time, Input, KeyCode,
// Application, Resources, Debug, Gizmos; UnityEngine.SceneManagement; UnityEditor.EditorApplication).
// Engine holds the calls that only the engine itself makes: running a frame, setting input, registering
// an asset, keeping a prefab out of the scene and resetting the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object target, float time)> doomed = new List<(Object, float)>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly List<Func<bool>> tweens = new List<Func<bool>>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<string> buttonsDown = new HashSet<string>();
        internal static Vector3 mousePosition;
        internal static int frameCount;

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Frame(float dt)
        {
            frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            // Awake runs here, on the first frame after a script is added. Unity instead calls it
            // inside AddComponent for an active object, so here fields set right after
            // AddComponent are already in place when Awake runs.
            foreach (var script in Scripts().Where(s => !s.awoken))
            {
                script.awoken = true;
                Call(script, "Awake", null);
            }
            foreach (var script in Scripts().Where(s => !s.started && s.enabled))
            {
                script.started = true;
                Call(script, "Start", null);
            }
            // FixedUpdate runs once per frame with that frame's deltaTime. Unity runs it zero or
            // more times a frame at a fixed step.
            if (Time.timeScale > 0)
                foreach (var script in Scripts().Where(s => s.started && s.enabled)) Call(script, "FixedUpdate", null);
            foreach (var body in objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>()).ToList())
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            // No LateUpdate is ever called here, unlike Unity, which calls it after every Update.
            foreach (var script in Scripts().Where(s => s.started && s.enabled)) Call(script, "Update", null);
            foreach (var script in Scripts())
            {
                script.RunRoutines(false);
                script.RunInvocations();
            }
            foreach (var tween in tweens.ToList())
                if (!tween()) tweens.Remove(tween);
            foreach (var script in Scripts()) script.RunRoutines(true);
            foreach (var due in doomed.Where(d => d.time <= Time.time).ToList())
            {
                doomed.Remove(due);
                DestroyNow(due.target);
            }
            keysDown.Clear();
            buttonsDown.Clear();
            SceneManager.LoadPending();
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        /// <summary>The key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressButton(string buttonName) => buttonsDown.Add(buttonName);
        public static void SetMouse(Vector3 position) => mousePosition = position;
        public static void Register(string path, Object asset) => resources[path] = asset;

        /// <summary>Keeps a prefab and its children out of the scene.</summary>
        public static void Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (var child in prefab.transform.children) Prefab(child.gameObject);
        }

        public static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyNow(go);
            doomed.Clear();
            resources.Clear();
            tweens.Clear();
            axes.Clear();
            keysDown.Clear();
            buttonsDown.Clear();
            mousePosition = Vector3.zero;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Application.isPlaying = true;
            SceneManager.Reset();
            FMODUnity.RuntimeManager.started.Clear();
            FMODUnity.RuntimeManager.stopped.Clear();
        }

        static List<MonoBehaviour> Scripts() =>
            objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        internal static MethodInfo Method(Type type, string name, int parameters)
        {
            for (; type != null; type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                if (method != null) return method;
            }
            return null;
        }

        /// <summary>Calls a script's method by name; an exception is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour script, string name, object value)
        {
            if (script.destroyed || !script.gameObject.activeInHierarchy) return;
            var method = (value == null ? null : Method(script.GetType(), name, 1)) ?? Method(script.GetType(), name, 0);
            try { method?.Invoke(script, method.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            var scripts = target is GameObject g ? g.components.OfType<MonoBehaviour>() : new[] { target as MonoBehaviour };
            foreach (var script in scripts.Where(s => !(s is null) && s.awoken).ToList()) Call(script, "OnDestroy", null);
            target.destroyed = true;
            if (target is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.transform.parent?.children.Remove(go.transform);
                foreach (var component in go.components) component.destroyed = true;
                objects.Remove(go);
            }
            else if (target is Component component)
                component.gameObject.components.Remove(component);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode
    {
        Space,
        Escape,
        R,
        Mouse0
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.mousePosition;
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        public static bool GetButtonDown(string buttonName) => Engine.buttonsDown.Contains(buttonName);
    }

    public static class Application
    {
        /// <summary>True until Quit, or until the editor leaves play mode.</summary>
        public static bool isPlaying { get; internal set; } = true;
        /// <summary>
        /// Here Quit only sets isPlaying false, which lets loops on it end. A Unity player exits
        /// instead, and in the editor Quit is ignored.
        /// </summary>
        public static void Quit() => isPlaying = false;
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.resources.TryGetValue(path, out var asset) ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
        /// <summary>
        /// Empty here. Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Empty here, as is DrawRay below. In Unity both draw in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public string path { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    /// <summary>Loads at the end of the frame; each scene keeps the build index of its first load.</summary>
    public static class SceneManager
    {
        static readonly List<string> build = new List<string>();
        static Scene active;
        static string pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static void LoadScene(int sceneBuildIndex) => pending = build[sceneBuildIndex];

        static string NameOf(string scenePath) => scenePath.Substring(scenePath.LastIndexOf('/') + 1);

        internal static void LoadPending()
        {
            if (pending == null) return;
            string scenePath = pending;
            pending = null;
            foreach (var go in Engine.objects.Where(go => go.transform.parent is null && !go.kept).ToList())
                Engine.DestroyNow(go);
            // A scene name never seen before gets the next index in order of first load. Unity
            // takes build indexes from the Build Settings list.
            int index = build.FindIndex(s => NameOf(s) == NameOf(scenePath));
            if (index < 0)
            {
                index = build.Count;
                build.Add(scenePath);
            }
            active = new Scene { name = NameOf(scenePath), path = "Assets/" + scenePath + ".unity", buildIndex = index };
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            build.Clear();
            active = default;
            pending = null;
            sceneLoaded = null;
        }
    }
}

namespace UnityEditor
{
    public static class EditorApplication
    {
        /// <summary>Setting it false ends play mode.</summary>
        public static bool isPlaying { get => UnityEngine.Application.isPlaying; set => UnityEngine.Application.isPlaying = value; }
    }
}

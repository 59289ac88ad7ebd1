// Stand-in for the Unity engine (not Unity): the loaded scene and the frame loop, time, settings, saved
// preferences and assets. Engine is the host's side of it, called by example/; the rest keep Unity's names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    public static class Engine
    {
        class Timer
        {
            public Object owner;
            public float left;
            public Action action;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Timer> timers = new List<Timer>();
        internal static string requestedScene;

        /// <summary>The host builds the named scene and hands back its objects, or null when it has none.</summary>
        public static Func<string, GameObject[]> sceneBuilder;
        public static bool quit;

        /// <summary>A fresh launch: nothing loaded, no assets, the engine's defaults and this preferences file.</summary>
        public static void Reset(string prefsPath)
        {
            Unload();
            foreach (Object asset in Resources.assets.Values)
                asset.destroyed = true;
            Resources.assets.Clear();
            PlayerPrefs.Open(prefsPath);
            Time.timeScale = 1f;
            Application.targetFrameRate = -1;
            AudioListener.volume = 1f;
            QualitySettings.SetQualityLevel(0);
            Advertisement.initialized = false;
            quit = false;
            requestedScene = null;
        }

        /// <summary>Puts objects into the loaded scene: the active ones get Awake and OnEnable now, Start before their first Update.</summary>
        public static void Load(params GameObject[] objects)
        {
            foreach (GameObject go in objects)
            {
                foreach (GameObject g in go.Tree())
                    g.inScene = true;
                roots.Add(go);
                if (go.activeSelf)
                    go.Propagate(true);
            }
        }

        public static void Unload()
        {
            foreach (GameObject go in roots.ToList())
                go.Kill();
            timers.Clear();
        }

        internal static IEnumerable<GameObject> Active() => roots.ToList().SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy);

        static bool Alive(MonoBehaviour b) => b && b.gameObject.activeInHierarchy;

        /// <summary>One frame: Start where due, Update, LateUpdate, then due Invokes and coroutines.</summary>
        public static void Step(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            List<MonoBehaviour> live = Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live)
                if (!b.started && Alive(b))
                {
                    b.started = true;
                    b.Call("Start");
                }
            foreach (MonoBehaviour b in live)
                if (Alive(b))
                    b.Call("Update");
            foreach (MonoBehaviour b in live)
                if (Alive(b))
                    b.Call("LateUpdate");
            foreach (Timer t in timers.ToList())
                if ((t.left -= Time.deltaTime) <= 0 && timers.Remove(t) && (ReferenceEquals(t.owner, null) || t.owner))
                    t.action();

            if (requestedScene != null)
            {
                string scene = requestedScene;
                requestedScene = null;
                GameObject[] built = sceneBuilder?.Invoke(scene);
                if (built == null)
                    Debug.Log("Scene '" + scene + "' is not in this build");
                else
                {
                    Unload();
                    Load(built);
                }
            }
            if (quit)
                Unload();
        }

        internal static void Schedule(Object owner, float seconds, Action action) => timers.Add(new Timer { owner = owner, left = seconds, action = action });

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                Schedule(owner, (routine.Current as WaitForSeconds)?.seconds ?? 0f, () => Resume(owner, routine));
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void Quit() => Engine.quit = true;
        public static void OpenURL(string url) => Debug.Log("Opening " + url);
    }

    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Resources
    {
        /// <summary>The assets the host registers by name.</summary>
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;
    }

    /// <summary>Kept in a file between runs, one "key TAB value" a line.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        internal static void Open(string path)
        {
            file = path;
            values.Clear();
            if (File.Exists(path))
                foreach (string[] pair in File.ReadAllLines(path).Select(l => l.Split('\t', 2)))
                    values[pair[0]] = pair[1];
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the host builds the named scene, and the current one is unloaded.</summary>
        public static void LoadScene(string sceneName) => Engine.requestedScene = sceneName;
    }
}

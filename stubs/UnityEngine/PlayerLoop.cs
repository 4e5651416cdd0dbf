// Stand-in of the Unity engine, written for this project from what src/ calls; not Unity's code.
// The player loop that calls the scripts at a fixed 60 frames a second, with time, input,
// player prefs, quitting and scene loading. The host program registers how each scene is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public static class PlayerLoop {
        // The live objects of the loaded scene, in the order they were made.
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static bool quitting { get; internal set; }
        internal static int sceneIndex, pendingScene = -1;
        internal static double now, levelLoadTime;
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly List<(Object obj, double time)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;

        class Scheduled {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator routine;
            public double due, rate;
            public bool cancelled;
        }

        public static void AddScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        // Takes an object made by a scene builder out of the scene: a prefab for Instantiate.
        public static void Prefab(GameObject prefab) {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform) {
                Prefab(child.gameObject);
            }
        }

        // A new start of the program: time, input, prefs and quitting are reset and the scene loads.
        public static void Boot(int buildIndex) {
            now = 0;
            quitting = false;
            Input.next(new KeyCode[0]);
            PlayerPrefs.prefs = null;
            load(buildIndex);
        }

        // The end of the run writes the player prefs.
        public static void End() => PlayerPrefs.Save();

        public static void Frame(IEnumerable<KeyCode> heldKeys) {
            Input.next(heldKeys);
            now += Time.deltaTime;
            var scripts = all<MonoBehaviour>();
            foreach (var script in scripts.Where(s => !s.started)) {
                script.started = true;
                send(script, "Start");
            }
            Physics2D.step();
            foreach (var source in all<AudioSource>()) {
                source.advance();
            }
            foreach (var script in scripts) {
                send(script, "Update");
            }
            runScheduled(false);
            runScheduled(true);
            // Unity calls OnDrawGizmos only when the editor draws gizmos, not as part of a
            // player's frame. This stub sends it to every script on every frame, after Update and
            // the scheduled calls.
            foreach (var script in scripts) {
                send(script, "OnDrawGizmos");
            }
            foreach (var destroy in destroys.Where(d => d.time <= now).ToList()) {
                destroys.Remove(destroy);
                destroyNow(destroy.obj);
            }
            if (pendingScene >= 0) {
                load(pendingScene);
            }
        }

        internal static List<T> all<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

        // Calls a script's message by name, private ones too; an exception is written to standard
        // error and the frame goes on.
        internal static void send(MonoBehaviour script, string method, params object[] args) {
            if (!script) {
                return;
            }
            var key = (script.GetType(), method);
            if (!methods.TryGetValue(key, out var info)) {
                methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try {
                info?.Invoke(script, args);
            }
            catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void sendAll(GameObject target, string method, params object[] args) {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToList()) {
                send(script, method, args);
            }
        }

        static void load(int buildIndex) {
            foreach (var obj in objects) {
                obj.destroyed = true;
            }
            objects.Clear();
            scheduled.Clear();
            destroys.Clear();
            Physics2D.clear();
            sceneIndex = buildIndex;
            pendingScene = -1;
            levelLoadTime = now;
            building = true;
            scenes[buildIndex]();
            building = false;
            foreach (var script in all<MonoBehaviour>()) {
                send(script, "Awake");
            }
        }

        internal static void added(Component component) {
            if (!building && component is MonoBehaviour script) {
                send(script, "Awake");
            }
        }

        // Copies a GameObject with its components and children; references among them point to
        // the copies.
        internal static GameObject instantiate(GameObject original, Vector3 position) {
            var map = new Dictionary<Object, Object>();
            var copy = clone(original, map);
            foreach (var component in map.Values.OfType<Component>()) {
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType) {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(component) is Object reference && map.TryGetValue(reference, out var mapped)) {
                            field.SetValue(component, mapped);
                        }
                    }
                }
            }
            copy.transform.parentTransform = null;
            copy.transform.position = position;
            foreach (var script in copy.GetComponentsInChildren<MonoBehaviour>()) {
                send(script, "Awake");
            }
            return copy;
        }

        static GameObject clone(GameObject original, Dictionary<Object, Object> map) {
            var copy = (GameObject)original.copy();
            map[original] = copy;
            objects.Add(copy);
            copy.components = new List<Component>();
            foreach (var component in original.components) {
                var componentCopy = (Component)component.copy();
                componentCopy.gameObject = copy;
                if (componentCopy is MonoBehaviour script) {
                    script.started = false;
                }
                copy.components.Add(componentCopy);
                map[component] = componentCopy;
            }
            copy.transform = (Transform)map[original.transform];
            copy.transform.children = new List<Transform>();
            foreach (var child in original.transform.children) {
                copy.transform.children.Add(clone(child.gameObject, map).transform);
            }
            return copy;
        }

        internal static void destroyLater(Object obj, float t) => destroys.Add((obj, now + t));

        // A GameObject goes with its children.
        static void destroyNow(Object obj) {
            obj.destroyed = true;
            if (obj is Component component) {
                component.gameObject.components.Remove(component);
            }
            if (obj is GameObject gameObject) {
                objects.Remove(gameObject);
                gameObject.transform.parentTransform?.children.Remove(gameObject.transform);
                foreach (var child in gameObject.transform.children) {
                    destroyNow(child.gameObject);
                }
            }
        }

        internal static void schedule(MonoBehaviour owner, string method, float time, float rate) =>
            scheduled.Add(new Scheduled { owner = owner, method = method, due = now + time, rate = rate });

        internal static void startCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var coroutine = new Scheduled { owner = owner, routine = routine };
            scheduled.Add(coroutine);
            step(coroutine);
        }

        internal static void cancel(MonoBehaviour owner, bool coroutines) {
            foreach (var item in scheduled.Where(s => s.owner == owner && (s.routine != null) == coroutines).ToList()) {
                item.cancelled = true;
                scheduled.Remove(item);
            }
        }

        static void runScheduled(bool coroutines) {
            foreach (var item in scheduled.Where(s => (s.routine != null) == coroutines && s.due <= now + 1e-6).ToList()) {
                if (item.cancelled) {
                    continue;
                }
                if (!item.owner) {
                    scheduled.Remove(item);
                }
                else if (coroutines) {
                    step(item);
                }
                else {
                    if (item.rate < 0) {
                        scheduled.Remove(item);
                    }
                    item.due += item.rate;
                    send(item.owner, item.method);
                }
            }
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds that long.
        static void step(Scheduled coroutine) {
            bool more = false;
            try {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e) {
                Console.Error.WriteLine(e);
            }
            if (!more) {
                scheduled.Remove(coroutine);
                return;
            }
            coroutine.due = now + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime / 2);
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time {
        public static float time => (float)PlayerLoop.now;
        /// <summary>
        /// This stub fixes deltaTime at 1/60 s, so every frame advances now by the same step. In
        /// Unity, deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float timeSinceLevelLoad => (float)(PlayerLoop.now - PlayerLoop.levelLoadTime);
    }

    /// <summary>
    /// This stub has only six keys; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

    // Keys come from what the host holds each frame.
    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        internal static void next(IEnumerable<KeyCode> keys) {
            before = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool anyKeyDown => held.Any(k => !before.Contains(k));

        /// <summary>
        /// This stub returns the raw -1, 0 or 1 from the two arrow keys, and 0 for any other axis
        /// name. Unity smooths its keyboard axes toward their target, and its other named axes read
        /// their own inputs.
        /// </summary>
        public static float GetAxis(string axisName) =>
            axisName == "Horizontal" ? (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0) : 0;
    }

    // Kept as key=value lines in PlayerPrefs.txt in the working directory.
    public static class PlayerPrefs {
        /// <summary>
        /// Unity keeps player prefs in a platform store such as the registry or a plist, not in a
        /// text file in the working directory.
        /// </summary>
        const string file = "PlayerPrefs.txt";
        internal static Dictionary<string, string> prefs;

        static Dictionary<string, string> all => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) => all.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static float GetFloat(string key) => all.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static void SetInt(string key, int value) => all[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => all[key] = value.ToString(CultureInfo.InvariantCulture);
        public static bool HasKey(string key) => all.ContainsKey(key);

        public static void Save() {
            if (prefs != null) {
                File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
            }
        }
    }

    // Quit writes the player prefs; the run ends after the frame.
    public static class Application {
        public static void Quit() {
            PlayerPrefs.Save();
            PlayerLoop.quitting = true;
        }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public int buildIndex;
    }

    // The load is done at the end of the frame; static fields stay.
    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = PlayerLoop.sceneIndex };
    }
}

// Stand-in for the Unity engine's player loop and scene loading (UnityEngine,
// UnityEngine.SceneManagement). Engine and SceneManager.Register are the stand-in's own API:
// the host and the tests build scenes, run frames and press keys through them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly List<Action> pendingLoads = new List<Action>();
        private static readonly List<Component> pendingAwake = new List<Component>();
        internal static bool loadingTemplate;
        private static bool building;

        /// <summary>The key is down during the next tick only.</summary>
        public static void Press(KeyCode key) { Input.down.Add(key); }

        /// <summary>
        /// One frame: Start before a behaviour's first Update, then Update, FixedUpdate, LateUpdate,
        /// scene loads, then due Invokes and coroutines. A script's exception is printed.
        /// </summary>
        public static void Tick(float seconds)
        {
            Time.time += seconds;
            Time.frameCount++;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                if (behaviour) Safe(() => Call(behaviour, "Start"));
            }
            foreach (string message in new[] { "Update", "FixedUpdate", "LateUpdate" })
                foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
                    if (behaviour) Safe(() => Call(behaviour, message));
            foreach (Action load in pendingLoads.ToList())
            {
                pendingLoads.Remove(load);
                Safe(load);
            }
            foreach (Coroutine c in Routines.ToList())
            {
                if (c.stopped || c.due > Time.time || c.frame == Time.frameCount) continue;
                if (!(c.owner is null) && !c.owner) c.stopped = true;
                else if (c.routine == null)
                {
                    c.stopped = true;
                    Safe(c.action);
                }
                else if (!Safe(() => Step(c))) c.stopped = true;
            }
            Routines.RemoveAll(c => c.stopped);
            Input.down.Clear();
        }

        /// <summary>Destroys every object, kept ones too, and drops what was scheduled: a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject o in Objects.Where(o => o.transform.parent is null).ToList()) Object.Destroy(o);
            Routines.Clear();
            pendingLoads.Clear();
        }

        internal static void Print(string line) { Console.WriteLine(line); }

        private static List<MonoBehaviour> Behaviours()
        {
            return Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        }

        private static bool Safe(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Print("exception: " + e);
                return false;
            }
        }

        /// <summary>Calls a method by name, private ones too, as Unity sends its messages.</summary>
        internal static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return info?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Schedule(MonoBehaviour owner, float delay, Action action)
        {
            Routines.Add(new Coroutine { owner = owner, action = action, due = Time.time + delay, frame = Time.frameCount });
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            Step(c);
            if (!c.stopped) Routines.Add(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            if (!c.routine.MoveNext()) c.stopped = true;
            else c.due = Time.time + (c.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        /// <summary>Awake now, or once the scene being built stands whole; templates never wake.</summary>
        internal static void Awake(IEnumerable<Component> components)
        {
            if (loadingTemplate) return;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (building) pendingAwake.Add(behaviour);
                else Safe(() => Call(behaviour, "Awake"));
            }
        }

        internal static void Build(Action build)
        {
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            List<Component> built = pendingAwake.ToList();
            pendingAwake.Clear();
            Awake(built);
        }

        /// <summary>Copies the object with its children and serialized fields, then wakes the copy.</summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var created = new List<Component>();
            GameObject copy = Copy(source, parent, created);
            if (position.HasValue) copy.transform.position = position.Value;
            Awake(created);
            return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
        }

        private static GameObject Copy(GameObject source, Transform parent, List<Component> created)
        {
            var copy = new GameObject(source.name);
            foreach (Component component in source.components)
            {
                Component added = component.GetType() == typeof(Transform) ? copy.transform : copy.Add(component.GetType());
                // Scripts keep their public and [SerializeField] fields; engine parts all but [NonSerialized].
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsDefined(typeof(NonSerializedAttribute)) && (type.Namespace != null || field.IsPublic || field.IsDefined(typeof(SerializeField))))
                            field.SetValue(added, field.GetValue(component));
                created.Add(added);
            }
            copy.transform.parent = parent;
            foreach (Transform child in source.transform) Copy(child.gameObject, copy.transform, created);
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public GameObject[] GetRootGameObjects()
        {
            return Engine.Objects.Where(o => !o.kept && o.transform.parent is null).ToArray();
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static Scene _active;

        /// <summary>Stand-in only: a scene is the code that builds its objects.</summary>
        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }
        public static Scene GetActiveScene() { return _active; }
        public static void LoadScene(string sceneName) { Load(sceneName); }

        /// <summary>Done in a tick after the LateUpdates, before the coroutines.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.pendingLoads.Add(() =>
            {
                Load(sceneName);
                operation.isDone = true;
            });
            return operation;
        }

        private static void Load(string sceneName)
        {
            if (!builders.ContainsKey(sceneName)) throw new ArgumentException("no scene " + sceneName);
            Engine.Print("scene " + sceneName);
            foreach (GameObject o in _active.GetRootGameObjects()) Object.Destroy(o);
            _active = new Scene { name = sceneName };
            Engine.Build(builders[sceneName]);
        }
    }
}

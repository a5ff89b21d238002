// Stand-in for Unity's player loop (UnityEngine).
// Engine is its own API: the host and the tests run frames and press keys through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    internal static readonly List<GameObject> Objects = new List<GameObject>();
    internal static readonly List<Coroutine> Routines = new List<Coroutine>();
    internal static readonly List<Action> pendingLoads = new List<Action>();
    private static readonly List<Component> pendingAwake = new List<Component>();
    internal static bool loadingTemplate, building;

    // The key is down during the next tick only.
    public static void Press(KeyCode key) => Input.down.Add(key);

    // One frame: Start before a behaviour's first Update, Update, FixedUpdate, LateUpdate, scene
    // loads, then due Invokes and coroutines. A script's exception is printed and the tick goes on.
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
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started && b))
                Safe(() => Call(behaviour, message));
        pendingLoads.ToList().ForEach(load => { pendingLoads.Remove(load); Safe(load); });
        foreach (Coroutine c in Routines.Where(c => c.due <= Time.time && c.frame < Time.frameCount).ToList())
        {
            if (c.stopped) continue;
            c.stopped = true;
            if (!(c.owner is null) && !c.owner) continue;
            if (c.routine == null) Safe(c.action);
            else Safe(() => Step(c));
        }
        Routines.RemoveAll(c => c.stopped);
        Input.down.Clear();
    }

    // Destroys every object, kept ones too, and drops what was scheduled: a fresh start.
    public static void Reset()
    {
        Objects.Where(o => o.transform.parent is null).ToList().ForEach(o => o.DestroyTree());
        Routines.Clear();
        pendingLoads.Clear();
    }

    private static List<MonoBehaviour> Behaviours() => Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

    private static void Safe(Action action)
    {
        try { action(); }
        catch (Exception e) { Console.WriteLine("exception: " + e); }
    }

    // Calls a method by name, private ones too, as Unity sends its messages.
    internal static object Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

    internal static void Schedule(MonoBehaviour owner, float delay, Action action) =>
        Routines.Add(new Coroutine { owner = owner, action = action, due = Time.time + delay, frame = Time.frameCount });

    internal static void Stop(Predicate<Coroutine> which) => Routines.FindAll(which).ForEach(c => c.stopped = true);

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
    {
        var c = new Coroutine { owner = owner, routine = routine, name = name, stopped = true };
        Step(c);
        Routines.Add(c);
        return c;
    }

    private static void Step(Coroutine c)
    {
        c.frame = Time.frameCount;
        c.stopped = !c.routine.MoveNext();
        c.due = Time.time + (c.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
    }

    // Awake now, or once the scene being built stands whole; templates never wake.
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
        build();
        building = false;
        Awake(pendingAwake.ToList());
        pendingAwake.Clear();
    }

    internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
    {
        GameObject source = original as GameObject ?? (original as Component).gameObject;
        var created = new List<Component>();
        GameObject copy = Copy(source, parent, created);
        copy.transform.position = position ?? copy.transform.position;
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

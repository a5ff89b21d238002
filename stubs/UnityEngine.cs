// Stand-in for the Unity engine (UnityEngine), not the engine itself: only the members that the
// game's scripts call, with Unity's meaning. Nothing is drawn: a change that would show on screen
// is printed as a line "object: change".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    // A destroyed object equals null and is false, as in Unity.
    public static bool operator ==(Object a, Object b)
    {
        bool aIsNull = a is null || a.destroyed, bIsNull = b is null || b.destroyed;
        return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;
    /// <summary>
    /// Unity's Equals also treats a destroyed object as equal to null, but here Equals is plain
    /// reference identity, so only == and the bool conversion see destruction.
    /// </summary>
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => base.GetHashCode();
    public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null);
    /// <summary>
    /// The rotation argument is ignored in this stub; Unity applies it to the clone.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, position);

    /// <summary>
    /// Unlike Unity, a component passed here is left in place, since only a GameObject is
    /// destroyed. A zero delay also destroys at once, where Unity waits until the end of the frame.
    /// </summary>
    public static void Destroy(Object obj, float t = 0f)
    {
        if (t > 0) Engine.Schedule(null, t, () => Destroy(obj));
        else if (obj is GameObject gameObject) gameObject.DestroyTree();
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    /// <summary>
    /// Searches only the components of live, registered objects, so asking for GameObject finds
    /// nothing here, unlike Unity.
    /// </summary>
    public static Object[] FindObjectsOfType(Type type) => Engine.Objects.SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
    public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).kept = true;
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool kept;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Add(typeof(Transform));
        if (!Engine.loadingTemplate) Engine.Objects.Add(this);
        foreach (Type type in components) AddComponent(type);
    }

    public Transform transform => (Transform)components[0];
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component component = Add(type);
        Engine.Awake(new[] { component });
        return component;
    }

    // Without Awake. A RectTransform takes the place of the plain Transform.
    internal Component Add(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        // The component copies the object's name once, so renaming the GameObject later does not
        // rename its components, unlike Unity, where they share one name.
        component.name = name;
        if (component is Transform && components.Count > 0) components[0] = component;
        else components.Add(component);
        return component;
    }

    public void SendMessage(string methodName, object value)
    {
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) Engine.Call(behaviour, methodName, value);
    }

    internal void DestroyTree()
    {
        destroyed = true;
        components.ForEach(c => c.destroyed = true);
        foreach (Transform child in transform) child.gameObject.DestroyTree();
        transform.parent = null;
        Engine.Objects.Remove(this);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
    internal void Show(string change) => Console.WriteLine(gameObject.name + ": " + change);
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool started;

    public void Invoke(string methodName, float time) => Engine.Schedule(this, time, () => Engine.Call(this, methodName));
    public Coroutine StartCoroutine(string methodName) => Engine.Start(this, (IEnumerator)Engine.Call(this, methodName), methodName);
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine, null);
    public void StopCoroutine(string methodName) => Engine.Stop(c => c.owner == this && c.name == methodName);
    public void StopAllCoroutines() => Engine.Stop(c => c.owner == this && c.routine != null);
}

public class Transform : Component, IEnumerable
{
    /// <summary>
    /// Plain fields here: moving a parent does not move its children, unlike Unity's world
    /// position.
    /// </summary>
    public Vector3 position;
    public Vector3 eulerAngles;
    internal Vector3 scale = new Vector3(1, 1, 1);
    [NonSerialized] private Transform _parent;
    [NonSerialized] internal List<Transform> children = new List<Transform>();

    public Vector3 localScale
    {
        get => scale;
        set { scale = value; Show("scale " + value); }
    }

    /// <summary>
    /// Only the z angle is used, so this matches Unity only for rotation in the 2D plane.
    /// </summary>
    public Vector3 up => new Vector3((float)-Math.Sin(eulerAngles.z * Math.PI / 180), (float)Math.Cos(eulerAngles.z * Math.PI / 180), 0);

    public Transform parent
    {
        get => _parent;
        set
        {
            _parent?.children.Remove(this);
            _parent = value;
            value?.children.Add(this);
        }
    }

    public int childCount => children.Count;
    public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

    public void SetSiblingIndex(int index)
    {
        if (_parent is null) return;
        _parent.children.Remove(this);
        _parent.children.Insert(Math.Min(index, _parent.children.Count), this);
    }

    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    internal IEnumerable<Transform> Tree() => new[] { this }.Concat(children.SelectMany(c => c.Tree()));
}

public class RectTransform : Transform { }
public class SpriteRenderer : Behaviour { }
public class Collider2D : Behaviour { }

public class Camera : Behaviour
{
    /// <summary>
    /// Unity returns the camera tagged MainCamera; this stub returns the first Camera found.
    /// </summary>
    public static Camera main => FindObjectOfType<Camera>();
}

public class Animator : Behaviour
{
    public void SetTrigger(string name) => Show("trigger " + name);
    public void SetBool(string name, bool value) => Show(name + " = " + value);
    public void SetFloat(string name, float value) => Show(name + " = " + value.ToString(CultureInfo.InvariantCulture));
}

public class AudioSource : Behaviour
{
    public AudioClip clip;

    // A disabled source stays silent.
    public void Play() { if (enabled) Show("plays " + clip.name); }
    public void PlayOneShot(AudioClip clip) { if (enabled) Show("plays " + clip.name + " once"); }
    public void Stop() => Show("stops");
}

public class ParticleSystem : Component
{
    public void Play() => Show("particles play");
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public class AudioClip : Object
{
    public float length { get; internal set; }
}

public class TextAsset : Object
{
    public string text;
}

public class Collision2D
{
    public ContactPoint2D[] contacts;
}

public struct ContactPoint2D
{
    public Vector2 normal;
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float sqrMagnitude => x * x + y * y;
    public static float SignedAngle(Vector2 from, Vector2 to) => (float)(Math.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * 180 / Math.PI);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3();
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    /// <summary>
    /// Unity's identity has w = 1 and is not the default value; this stub's identity is just the
    /// empty default.
    /// </summary>
    public static Quaternion identity => new Quaternion();
}

public class Coroutine
{
    // An Invoke has an action, a coroutine a routine; name is the method it was started by.
    internal MonoBehaviour owner;
    internal string name;
    internal IEnumerator routine;
    internal Action action;
    internal float due;
    internal int frame;
    internal bool stopped;
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitForFixedUpdate { }

public class AsyncOperation
{
    public bool isDone { get; internal set; }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

public enum KeyCode { R }
public enum SystemLanguage { English, Russian, Unknown }

public static class Application
{
    // From LANG: ru... is Russian, en... English, anything else Unknown.
    private static string Lang => Environment.GetEnvironmentVariable("LANG") ?? "";
    public static SystemLanguage systemLanguage => Lang.StartsWith("ru") ? SystemLanguage.Russian : Lang.StartsWith("en") ? SystemLanguage.English : SystemLanguage.Unknown;
}

public static class Time
{
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Input
{
    internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine("log: " + message);
}

public static class Random
{
    private static readonly System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
}

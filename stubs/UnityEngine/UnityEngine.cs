// A plain stand-in for the Unity engine, which does not run here and is not rebuilt: only the
// members that the game's scripts call, and Host, which does the host's part (frames, scene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public void Normalize()
    {
        float length = (float)Math.Sqrt(x * x + y * y + z * z);
        if (length > 0) { x /= length; y /= length; z /= length; }
    }
}

// Turns about z only: this 2D game turns nothing about x or y.
public struct Quaternion
{
    public Vector3 eulerAngles;
    /// <summary>
    /// Angles are stored as given, so Euler with z = -90 reads back -90, while Unity reports
    /// eulerAngles in 0 to 360 and would give 270.
    /// </summary>
    public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        double a = q.eulerAngles.z * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
        return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
    }
}

public static class Mathf
{
    public const float Rad2Deg = (float)(180 / Math.PI);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
}

public static class Random
{
    static System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Input
{
    public static Dictionary<string, float> axes = new Dictionary<string, float>();
    /// <summary>
    /// An axis that was never set gives 0 here, while Unity throws for an axis name missing from
    /// its input settings.
    /// </summary>
    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
}

public static class Debug
{
    public static void DrawLine(Vector3 start, Vector3 end) { }
}

public class Object
{
    public string name;
    internal bool destroyed;

    // A destroyed object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b)
    {
        bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T FindObjectOfType<T>() where T : Component => Host.Live<T>().FirstOrDefault();

    public static GameObject Instantiate(GameObject original)
    {
        // The clone starts active, with a fresh Transform at the origin, and shares the original's
        // arrays and references through MemberwiseClone; Unity copies the position, keeps an
        // inactive original's clone inactive and deep-copies serialized fields.
        GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
        foreach (Component component in original.components.Where(c => !(c is Transform)))
        {
            Component clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        return copy;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public Transform transform;
    internal List<Component> components = new List<Component>();
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Host.objects.Add(this);
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    // Deactivating an object stops its coroutines, as in Unity.
    public void SetActive(bool value)
    {
        activeSelf = value;
        if (!value) Host.coroutines.RemoveAll(c => c.owner.gameObject == this);
    }

    public static GameObject FindWithTag(string tag) => Host.objects.FirstOrDefault(o => o.activeSelf && o.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public Renderer renderer => GetComponent<Renderer>();
    public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion rotation;

    // A child follows its parent's position and turn; positions are set on parentless objects.
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        // On a child this stores the world value as the local offset, unlike Unity, which converts
        // it into the parent's space.
        set => localPosition = value;
    }
}

public class Material : Object { }

public class Renderer : Component
{
    public bool enabled = true;
    public Material[] materials = new Material[1];
    /// <summary>
    /// The getter hands back the shared first material, whereas Unity's renderer.material makes and
    /// returns a copy for this renderer.
    /// </summary>
    public Material material { get => materials[0]; set => materials[0] = value; }
}

public class LineRenderer : Renderer
{
    public Vector3[] positions = new Vector3[0];
    public float startWidth, endWidth;
    public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    public void SetVertexCount(int count) => Array.Resize(ref positions, count);
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
}

public struct Bounds { public Vector3 center; }

public class CircleCollider2D : Component
{
    public float radius = 0.5f;
    public Bounds bounds => new Bounds { center = transform.position };
}

public struct RaycastHit2D { public CircleCollider2D collider; }

public static class Physics2D
{
    public static bool raycastsStartInColliders = true;

    public static RaycastHit2D Linecast(Vector2 start, Vector2 end)
    {
        RaycastHit2D hit = new RaycastHit2D();
        float nearest = 2, dx = end.x - start.x, dy = end.y - start.y;
        foreach (CircleCollider2D circle in Host.Live<CircleCollider2D>())
        {
            float fx = start.x - circle.bounds.center.x, fy = start.y - circle.bounds.center.y, t = 0;
            float a = dx * dx + dy * dy, b = 2 * (fx * dx + fy * dy), c = fx * fx + fy * fy - circle.radius * circle.radius;
            if (c <= 0 && !raycastsStartInColliders) continue;
            if (c > 0)
            {
                if (a == 0 || b * b < 4 * a * c) continue;
                t = (-b - (float)Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
                if (t < 0 || t > 1) continue;
            }
            if (t < nearest) { nearest = t; hit.collider = circle; }
        }
        return hit;
    }
}

public enum ForceMode2D { Impulse }

public class Rigidbody2D : Component
{
    /// <summary>
    /// Bodies here feel no gravity, while a Unity Rigidbody2D has gravity scale 1 by default and
    /// falls.
    /// </summary>
    public Vector2 velocity;
    public float mass = 1;
    public void AddForce(Vector2 force, ForceMode2D mode) => velocity = new Vector2(velocity.x + force.x / mass, velocity.y + force.y / mass);
}

public struct Ray { }
public struct RaycastHit { }

public static class Physics
{
    // This 2D game has no 3D colliders, so a 3D cast hits nothing.
    public static RaycastHit[] SphereCastAll(Ray ray, float radius) => new RaycastHit[0];
}

public class WaitForSeconds(float seconds) { internal float seconds = seconds; }

public class WaitForEndOfFrame { }

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    // The coroutine runs to its first yield at once.
    public void StartCoroutine(string methodName) =>
        Host.Resume(new Host.Coroutine { owner = this, name = methodName, routine = (IEnumerator)Call(methodName) });

    public void StopCoroutine(string methodName) => Host.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);

    internal object Call(string methodName) =>
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

// The host's part, which Unity does and has no call for: the frames and the scene.
public static class Host
{
    public const float deltaTime = 0.02f;
    static int frame;
    public static List<GameObject> objects = new List<GameObject>();
    internal static List<Coroutine> coroutines = new List<Coroutine>();

    internal class Coroutine { public MonoBehaviour owner; public string name; public IEnumerator routine; public int wakeFrame; }

    internal static void Resume(Coroutine coroutine)
    {
        coroutines.Remove(coroutine);
        if (!coroutine.routine.MoveNext()) return;
        WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
        // A yield of null wakes at the current frame, so a routine started during Awake, Start or
        // Update resumes in that same Step, where Unity resumes it on the next frame.
        coroutine.wakeFrame = frame + (wait == null ? 0 : (int)Math.Round(wait.seconds / deltaTime));
        coroutines.Add(coroutine);
    }

    internal static IEnumerable<T> Live<T>() where T : Component =>
        objects.Where(o => o.activeSelf).Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();

    static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

    // One frame: Awake, Start, FixedUpdate, physics, Update, then the coroutines whose wait is over.
    public static void Step()
    {
        foreach (MonoBehaviour b in Behaviours().Where(b => !b.awoken)) { b.awoken = true; b.Call("Awake"); }
        foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) { b.started = true; b.Call("Start"); }
        List<MonoBehaviour> live = Behaviours().Where(b => b.started).ToList();
        foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeSelf)) b.Call("FixedUpdate");
        foreach (Rigidbody2D body in Live<Rigidbody2D>())
            body.transform.position = body.transform.position + body.velocity * deltaTime;
        foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeSelf)) b.Call("Update");
        foreach (Coroutine c in coroutines.Where(c => c.wakeFrame <= frame).ToList())
            if (coroutines.Contains(c)) Resume(c);
        frame++;
    }

    // Destroys every object and drops the coroutines, as a new play session would.
    public static void Clear()
    {
        foreach (GameObject o in objects) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); }
        objects.Clear();
        coroutines.Clear();
        Input.axes.Clear();
        Physics2D.raycastsStartInColliders = true;
    }
}

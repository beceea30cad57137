// Stand-in for the Unity engine's UnityEngine namespace: a plain version of the types and members
// that the scripts call, without rendering. The frame loop and the physics are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        /// <summary>
        /// Unity's == treats vectors closer than about 1e-5 as equal; this one compares each
        /// component exactly.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>Holds only the Euler angles it was made from; nothing here rotates vectors.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => Engine.FrameTime;
    }

    public enum KeyCode { W, A, S, D }

    public static class Input
    {
        /// <summary>The keys held down now; the start and the tests set them.</summary>
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the object with its tag, scale and components, each component member by member
        /// and pointed at the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unity's Instantiate copies the whole hierarchy; here the children of the original
            // are not copied.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => !(c is Transform)))
                copy.components.Add(component.CopyTo(copy));
            return copy;
        }

        /// <summary>Takes the object and its children out of the scene at once.</summary>
        public static void Destroy(GameObject obj)
        {
            // Unity destroys the object only after the current Update loop. Here it leaves the
            // scene at once, so Find and the frame loop stop seeing it within the same frame.
            obj.transform.parent = null;
            Engine.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Unity logs an error when CompareTag gets a tag not defined in the project, and setting
        /// tag to such a name throws. Here any string is stored and compared.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal virtual Component CopyTo(GameObject target)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            return copy;
        }
    }

    /// <summary>Positions are world positions; children do not follow their parent.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => _children.Count;

        public void SetParent(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }

        public Transform GetChild(int index) => _children[index];
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public float mass = 1;
        public bool useGravity = true;

        /// <summary>Moves to the position on every axis that is not frozen.</summary>
        public void MovePosition(Vector3 position)
        {
            var old = transform.position;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) position.x = old.x;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) position.y = old.y;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) position.z = old.z;
            transform.position = position;
        }

        /// <summary>
        /// Unity applies the force at the next physics step. Here force × 0.02 / mass is added to
        /// the velocity at once: a force of 5 on the player's mass of 0.1 adds 1.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force * (Engine.FrameTime / mass);
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Material
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public float GetFloat(string name) => _floats.GetValueOrDefault(name);
        public void SetFloat(string name, float value) => _floats[name] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
        public void SetColor(string name, Color value) => _colors[name] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private Material _material;

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material => _material ??= new Material(sharedMaterial);

        internal override Component CopyTo(GameObject target)
        {
            var copy = (Renderer)base.CopyTo(target);
            copy._material = null;
            return copy;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public bool flipX;
    }
}

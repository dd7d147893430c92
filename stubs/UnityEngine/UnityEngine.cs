// A plain stand-in for the Unity engine, which is not rebuilt here: only the types and members that
// Pedestrian, the example and the tests call, each doing the plain thing its name says. There is no
// rendering, physics or animation; the Animator only keeps the state and blend time it was asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        /// <summary>
        /// NextDouble keeps this below 1; Unity's Random.value can also return 1.
        /// </summary>
        public static float value => (float)generator.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    public class Material
    {
        public string name;
    }

    public class GameObject
    {
        public string name;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public void SetActive(bool value) => activeSelf = value;
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;

        // This object's components of type T, then each child's, parents before children. Inactive
        // objects and all below them are passed over unless includeInactive is set.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !gameObject.activeSelf)
            {
                return new T[0];
            }
            IEnumerable<T> found = gameObject.components.OfType<T>();
            foreach (Transform child in transform)
            {
                found = found.Concat(child.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public override string ToString() => name;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = new Quaternion(0f, 0f, 0f, 1f);
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Here the local position and rotation stay as they were, so the object moves with its new
        /// parent. Unity's parent setter instead keeps the world position and rotation by changing
        /// the local values.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        // Unity's order: a turn about z, then about x, then about y, in degrees.
        public Vector3 localEulerAngles
        {
            set
            {
                float half = MathF.PI / 360f;
                float cx = MathF.Cos(value.x * half), sx = MathF.Sin(value.x * half);
                float cy = MathF.Cos(value.y * half), sy = MathF.Sin(value.y * half);
                float cz = MathF.Cos(value.z * half), sz = MathF.Sin(value.z * half);
                localRotation = new Quaternion(sx * cy * cz + cx * sy * sz, cx * sy * cz - sx * cy * sz,
                    cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
            }
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class SkinnedMeshRenderer : Component
    {
        /// <summary>
        /// The array read back is the very array that was set; Unity's materials getter returns a
        /// copy on each read.
        /// </summary>
        public Material[] materials = new Material[0];
    }

    public class Animator : Behaviour
    {
        // What a caller asked for last, kept so that it can be read back.
        public string state;
        public float blendTime;

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
        {
            state = stateName;
            blendTime = fixedTransitionDuration;
        }

        public void Play(string stateName) => CrossFadeInFixedTime(stateName, 0f);
    }

    public class Rigidbody : Component
    {
        public bool useGravity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

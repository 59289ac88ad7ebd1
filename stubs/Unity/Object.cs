// Stand-in for the Unity engine (not Unity): objects, components, behaviours and transforms, with only
// the members this game's scripts and its host in example/ use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute { }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public override string ToString() => name;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // A destroyed object compares equal to null and reads as false, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Copy();
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Load(copy);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.Active().SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        public static void Destroy(Object obj, float t = 0f) => Engine.Schedule(null, t, () =>
        {
            // A destroyed component is only flagged; it stays in its GameObject's list, so
            // GetComponent can still return it. Unity removes it.
            if (obj is GameObject go) go.Kill();
            obj.destroyed = true;
        });
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Searches inactive children too, whereas Unity's parameterless GetComponentInChildren
        /// only returns components on active GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>() => Tree().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        public bool CompareTag(string t) => tag == t;

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Tree()));

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (inScene && was != activeInHierarchy)
                Propagate(value);
        }

        // Awake on first activation, then OnEnable; or OnDisable; for this object and its active children.
        internal void Propagate(bool on)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                if (on && !b.awoken)
                {
                    b.awoken = true;
                    b.Call("Awake");
                }
                b.Call(on ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in transform.children.ToList())
                if (child.gameObject.active)
                    child.gameObject.Propagate(on);
        }

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                received |= b.Call(methodName, value, out _);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                // The clone is a shallow copy, so its fields still point at the original's
                // objects. Unity's Instantiate remaps references within the copied hierarchy to
                // the new objects.
                Component clone = c.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                GameObject childCopy = child.gameObject.Copy();
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Sends OnDisable but never OnDestroy, which Unity sends to each behaviour of a destroyed
        /// GameObject.
        /// </summary>
        internal void Kill()
        {
            if (destroyed)
                return;
            if (inScene && activeInHierarchy)
                Propagate(false);
            transform.parentTransform?.children.Remove(transform);
            Engine.roots.Remove(this);
            foreach (GameObject g in Tree().ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        // Calls an instance method of this behaviour by name, private ones too, as Unity's messages do.
        internal bool Call(string method, object value, out object result)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            result = m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
            return m != null;
        }

        internal void Call(string method) => Call(method, null, out _);

        public void Invoke(string methodName, float time) => Engine.Schedule(this, time, () => Call(methodName));

        public void StartCoroutine(string methodName, object value)
        {
            Call(methodName, value, out object routine);
            // Resumed steps run from the engine's timers, which drop the routine only when this
            // behaviour is destroyed. Unity also stops coroutines when the GameObject is
            // deactivated.
            Engine.Resume(this, (IEnumerator)routine);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // Setting the parent keeps the world position and rotation; children follow their parent.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Transform root => parent ? parent.root : this;

        public Vector3 position
        {
            get => parent ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
    }
}

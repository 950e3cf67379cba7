// Stand-in for Unity's UnityEngine scene API (Unity itself is not rebuilt): objects, components,
// transforms and the vector math, with only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        internal Object Clone() => (Object)MemberwiseClone();

        /// <summary>
        /// Copies the original's GameObject with its children and components; references inside
        /// the copy point at the copy. The copy is active and has no parent.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = source.Copy(map);
            foreach (var component in map.Values.OfType<Component>().Where(c => c is not Transform))
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
                            field.SetValue(component, mapped);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            // Always activates the copy here, unlike Unity, where a clone keeps the active state
            // the original had when it was copied.
            copy.SetActive(true);
            return (T)map[original];
        }

        /// <summary>
        /// Takes effect at once here, unlike Unity, which delays the actual destruction until after
        /// the current frame's update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is Component component)
                component.gameObject.components.Remove(component);
            if (o is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (var g in gameObject.Tree().ToList())
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                    Engine.objects.Remove(g);
                }
            }
            o.destroyed = true;
            Engine.coroutines.RemoveAll(c => !c.owner);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get; private set; } = true;

        internal bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Transform transform => (Transform)components[0];

        internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (var component in components.Skip(1))
            {
                var clone = (Component)component.Clone();
                if (clone is MonoBehaviour behaviour)
                    behaviour.awoken = behaviour.started = false;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.children)
                child.gameObject.Copy(map).transform.SetParentKeepLocal(copy.transform);
            return copy;
        }

        /// <summary>
        /// Deactivating ends the coroutines of the object and its children; activating sends
        /// OnEnable again to the behaviours that have had Awake.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            // Deactivating sends no OnDisable here, unlike Unity, which calls it on the enabled
            // behaviours that become inactive.
            if (!value)
                Engine.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
            else
                foreach (var behaviour in transform.GetComponentsInChildren<MonoBehaviour>())
                    if (behaviour.awoken && behaviour.enabled)
                        behaviour.Call("OnEnable");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>Itself first, then its children depth first; active objects only.</summary>
        public T[] GetComponentsInChildren<T>() =>
            gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                bool wasEnabled = _enabled;
                _enabled = value;
                // Setting enabled to false sends no OnDisable here, unlike Unity, which calls it
                // when a behaviour on an active object is disabled.
                if (value && !wasEnabled && this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                    behaviour.Call("OnEnable");
            }
        }
    }

    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        /// <summary>Setting the parent keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var worldPosition = position;
                var worldRotation = rotation;
                SetParentKeepLocal(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal void SetParentKeepLocal(Transform value)
        {
            _parent?.children.Remove(this);
            _parent = value;
            value?.children.Add(this);
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : _parent.rotation.Inverse() * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : _parent.rotation.Inverse() * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void LookAt(Transform target)
        {
            var d = target.position - position;
            float toDegrees = 180f / MathF.PI;
            rotation = Quaternion.Euler(MathF.Atan2(-d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * toDegrees, MathF.Atan2(d.x, d.z) * toDegrees, 0f);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);

        public float sqrMagnitude => x * x + y * y + z * z;

        internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        /// <summary>Equal when closer than 1e-5, as Unity compares vectors.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Degrees; turns z first, then x, then y, as Unity does.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float half = MathF.PI / 360f;
            return new Quaternion(0, MathF.Sin(y * half), 0, MathF.Cos(y * half))
                * new Quaternion(MathF.Sin(x * half), 0, 0, MathF.Cos(x * half))
                * new Quaternion(0, 0, MathF.Sin(z * half), MathF.Cos(z * half));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                float toDegrees = 180f / MathF.PI;
                float Wrap(float radians) => (radians * toDegrees % 360f + 360f) % 360f;
                return new Vector3(
                    Wrap(MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f))),
                    Wrap(MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y))),
                    Wrap(MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z))));
            }
        }

        internal Quaternion Inverse() => new Quaternion(-x, -y, -z, w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * q.Inverse();
            return new Vector3(r.x, r.y, r.z);
        }
    }
}

// Stand-in for Unity's object model (UnityEngine): objects, game objects, components, transforms
// and behaviours, with Unity's null for destroyed objects, prefabs that never run, Instantiate
// with field remapping and active-only lookups. The frame loop itself is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.destroyQueue.Add(obj); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject can be copied here, as the cast fails for anything else; Unity
            // also clones from a component and returns the matching component on the copy.
            var go = Engine.Clone((GameObject)(Object)original);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return (T)(Object)go;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) =>
            Engine.objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray<Object>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                var old = transform;
                if (old != null)
                {
                    components.Remove(old);
                    t.parent = old.parent;
                    old.parent?.children.Remove(old);
                    t.localPosition = old.localPosition;
                    t.localScale = old.localScale;
                    foreach (var child in old.children.ToList()) child.parent = t;
                }
                transform = t;
                components.Insert(0, t);
            }
            else components.Add(c);
            if (!isAsset && Engine.wakeAtOnce) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>This object and its children, depth first; active ones only.</summary>
        internal IEnumerable<GameObject> ActiveTree()
        {
            if (!activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.ActiveTree()) yield return g;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => ActiveTree().SelectMany(g => g.components.OfType<T>()).ToArray();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            // Turning an object off sends no OnDisable here, unlike Unity, which sends it to each
            // enabled script in the object and its active children.
            if (value && !isAsset)
                foreach (var g in ActiveTree().ToList())
                    foreach (var c in g.components.ToList()) Engine.Wake(c);
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                bool wasOff = !_enabled;
                _enabled = value;
                // Only switching on sends a message; Unity also calls OnDisable when an enabled
                // script is switched off.
                if (value && wasOff && awoken && gameObject.activeInHierarchy) Engine.Send(this, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            if (Engine.Step(co)) Engine.coroutines.Add(co);
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingFor;
        internal float resumeAt;
        internal int startFrame;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                // Keeps the world position, as Unity does.
                var world = _parent is null ? localPosition : position;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            // World position here ignores the parents' rotation; Unity turns the local position by
            // it, so under a rotated parent children land elsewhere.
            get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent is null) { localPosition = value; return; }
                var d = value - _parent.position;
                var s = _parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? d.x : d.x / s.x, s.y == 0 ? d.y : d.y / s.y, s.z == 0 ? d.z : d.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            // Stores the value as the local rotation even under a parent; Unity sets the world
            // rotation, so a rotated parent gives a different result.
            set => localRotation = value;
        }

        /// <summary>
        /// Turns about z alone, ignoring xAngle and yAngle; Unity applies all three.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = localRotation * Quaternion.AngleAxis(zAngle, Vector3.forward);

        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);

        /// <summary>A direct child by name.</summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}

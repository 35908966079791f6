// A stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject); not Unity. Only what the game's scripts call, plus what the host needs to build scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Equals is plain reference equality, so a destroyed object does not equal null through
        /// Equals here; Unity's Equals compares the way == does and treats a destroyed object as
        /// null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => Clone.Of(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone.Of(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone.Of(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Clone.Of(original, parent, position, rotation);

        /// <summary>
        /// Destruction happens during this call, so the object compares equal to null as soon as
        /// Destroy returns; Unity delays the actual destruction until after the current Update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject) == typeof(T))
                return GameObject.all.Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = typeof(T).Name;
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal Scene ownScene;
        internal bool isAsset;
        private bool active = true;

        public Transform transform { get; private set; }
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            ownScene = SceneManager.SceneForNewObjects();
            transform = new Transform();
            Attach(transform);
            all.Add(this);
            foreach (var type in componentTypes) AddComponent(type);
        }

        public GameObject gameObject => this;
        public Scene scene => transform.root.gameObject.ownScene;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && !isAsset && active
            && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).ToList();
            active = value;
            if (Host.deferActivation) return;
            if (value) Host.ActivateTree(this);
            else foreach (var t in before) t.gameObject.Deactivate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToList()) Host.Disable(c, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == transform.GetType()) return transform;
                var replacement = (Transform)Activator.CreateInstance(type, true);
                transform.MoveTo(replacement);
                components[components.IndexOf(transform)] = replacement;
                replacement.gameObject = this;
                transform = replacement;
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (!Host.deferActivation && activeInHierarchy) Host.Activate(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Host.Register(component);
        }

        internal void RemoveComponent(Component component)
        {
            Host.Disable(component, true);
            Host.Unregister(component);
            Host.Send(component, "OnDestroy");
            component.destroyed = true;
            components.Remove(component);
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (var t in transform.SelfAndDescendants().ToList())
            {
                var go = t.gameObject;
                foreach (var c in go.components.ToList()) Host.Disable(c, true);
            }
            foreach (var t in transform.SelfAndDescendants().ToList())
            {
                var go = t.gameObject;
                foreach (var c in go.components.ToList())
                {
                    Host.Unregister(c);
                    Host.Send(c, "OnDestroy");
                    c.destroyed = true;
                }
                go.destroyed = true;
                all.Remove(go);
            }
            transform.SetParent(null, true);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent(typeof(T));
                if (found != null) return (T)(object)found;
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object, as an animation event does.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) Host.Send(c, methodName);
        }

        /// <summary>The active object of that name, as Unity's GameObject.Find (names only, no paths).</summary>
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && !Host.deferActivation)
                {
                    if (value) Host.Activate(mb);
                    else Host.Disable(mb, false);
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines) co.done = true;
            coroutines.Clear();
        }

        public static void print(object message) => Debug.Log(message);
    }
}

// Stand-in for the Unity engine's objects, components and transforms (not the engine): what the game calls,
// plus what a scene file would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Host.Clone(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Host.Clone(original);
            Transform transform = clone is GameObject go ? go.transform : ((Component)(Object)clone).transform;
            transform.position = position;
            transform.rotation = rotation;
            return clone;
        }

        /// <summary>Removes the object now, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0) => Host.Destroy(obj, t);

        public static T FindObjectOfType<T>() where T : Object =>
            Host.Components.OfType<T>().FirstOrDefault(c => ((Component)(Object)c).gameObject.activeInHierarchy);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => !destroyed && !asset && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Host.Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>(includeInactive);
            return found;
        }

        /// <summary>Deactivating stops the coroutines below; activating calls OnEnable on the woken ones.</summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive == activeInHierarchy) return;
            // Deactivation sends no OnDisable in this stub, unlike Unity, which calls OnDisable on
            // each enabled script that goes inactive.
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>())
                if (!value) Host.Coroutines.ForEach(c => c.stopped |= c.owner == behaviour);
                else if (behaviour.awake && behaviour.enabled && behaviour.gameObject.activeInHierarchy) Host.Send(behaviour, "OnEnable");
        }

        internal IEnumerable<T> GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>()));

        /// <summary>Calls the named method, private ones too, on every script of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                Host.Send(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so setting it calls neither OnEnable nor OnDisable, unlike
        /// Unity's enabled property, which does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub starts the routine even on an inactive object, whereas Unity refuses to
            // start it there and logs an error.
            var coroutine = new Coroutine { owner = this, routine = routine };
            Host.Coroutines.Add(coroutine);
            Host.Advance(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null) coroutine.stopped = true;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        internal int frame;
        internal double resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Position and rotation against the parent; setting the parent keeps the world pose.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            // No scale enters the world position in this stub, because its transforms have none.
            // In Unity the parent's scale also stretches the local position.
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 axis, float angle) => localRotation *= Quaternion.AngleAxis(angle, axis);

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);

        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class PropertyAttribute : Attribute { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape = 27, Space = 32, B = 98 }

    /// <summary>The host part sets axes, buttons and keys; a press holds as "down" only in its own frame.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<object> held = new HashSet<object>(), pressed = new HashSet<object>();
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// An axis that was never set gives 0 here, and an unknown button gives false below,
        /// whereas Unity throws for names missing from its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Holds or lets go of a button (by name) or a key (by KeyCode).</summary>
        public static void Set(object buttonOrKey, bool down)
        {
            if (!down) held.Remove(buttonOrKey);
            else if (held.Add(buttonOrKey)) pressed.Add(buttonOrKey);
        }

        internal static void EndFrame() => pressed.Clear();

        internal static void Reset()
        {
            axes.Clear(); held.Clear(); pressed.Clear();
            mousePosition = Vector3.zero;
        }
    }
}

// Stand-in for the Unity engine's host part (not the engine): the scene, the player loop, cloning and
// destroying, and setting the serialized fields that a scene file would hold.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(Object target, double at)> delayedDestroys = new List<(Object, double)>();
        static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static GameObject hovered;
        static int frame;
        static double clock;

        /// <summary>Empties the scene and sets time, input and the loaded scene back.</summary>
        public static void Reset()
        {
            Components.Clear(); Coroutines.Clear(); delayedDestroys.Clear(); touching.Clear();
            hovered = null;
            frame = 0;
            clock = 0;
            Time.time = Time.deltaTime = 0;
            Input.Reset();
            SceneManagement.SceneManager.loaded = null;
            RenderTexture.active = null;
        }

        /// <summary>One frame: wakes and starts new scripts, then contacts, mouse, Update, coroutines,
        /// delayed destroys, and input edges move on.</summary>
        public static void Step(float deltaTime = 0.02f)
        {
            frame++;
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)clock;
            StartNew();
            Physics.Contacts(touching);
            Mouse();
            // Unlike Unity, Step sends no LateUpdate after this Update pass, so LateUpdate methods
            // never run.
            foreach (var behaviour in Components.OfType<MonoBehaviour>().Where(b => b.started).ToList())
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Send(behaviour, "Update");
            Coroutines.RemoveAll(c => c.stopped || c.owner.destroyed);
            foreach (var coroutine in Coroutines.ToList())
                if (!coroutine.stopped && coroutine.frame < frame && clock >= coroutine.resumeAt - 1e-6 &&
                    coroutine.owner.gameObject.activeInHierarchy) Advance(coroutine);
            foreach (var due in delayedDestroys.Where(d => clock >= d.at - 1e-6).ToList())
            {
                delayedDestroys.Remove(due);
                Destroy(due.target, 0);
            }
            Input.EndFrame();
        }

        /// <summary>Steps frames of deltaTime until the seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (int i = 0; i < Math.Round(seconds / deltaTime); i++) Step(deltaTime);
        }

        static void StartNew()
        {
            while (true)
            {
                // Awake and OnEnable wait for the next Step here, whereas Unity calls them during
                // AddComponent or Instantiate on an active object.
                var fresh = Components.OfType<MonoBehaviour>().Where(b => !b.awake && b.gameObject.activeInHierarchy).ToList();
                foreach (var behaviour in fresh)
                {
                    behaviour.awake = true;
                    Send(behaviour, "Awake");
                    if (behaviour.enabled) Send(behaviour, "OnEnable");
                }
                var starting = Components.OfType<MonoBehaviour>()
                    .Where(b => b.awake && !b.started && b.enabled && b.gameObject.activeInHierarchy).ToList();
                foreach (var behaviour in starting)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
                if (fresh.Count == 0 && starting.Count == 0) return;
            }
        }

        static void Mouse()
        {
            Camera camera = Camera.main;
            GameObject hit = camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit info)
                ? info.collider.gameObject : null;
            if (hit == hovered) return;
            hovered?.SendMessage("OnMouseExit");
            hovered = hit;
            hovered?.SendMessage("OnMouseEnter");
        }

        /// <summary>The camera's part: calls OnRenderImage on the camera's enabled scripts.</summary>
        public static void RenderImage(Camera camera, RenderTexture source, RenderTexture destination)
        {
            foreach (var behaviour in camera.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                Send(behaviour, "OnRenderImage", source, destination);
        }

        internal static void Advance(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext() || coroutine.stopped)
            {
                Coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frame;
            coroutine.resumeAt = clock + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
        }

        /// <summary>Calls a message by name, private ones too, as the engine does.</summary>
        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            if (target.destroyed) return;
            for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, Members);
                if (method == null) continue;
                object[] passed = args.Take(method.GetParameters().Length).ToArray();
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, passed, null);
                return;
            }
        }

        /// <summary>Sets a serialized field by name, as a scene file would.</summary>
        public static T Set<T>(this T target, string field, object value) where T : class
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, Members);
                if (info == null) continue;
                info.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Takes an object out of the scene and keeps it as an asset, such as a prefab.</summary>
        public static GameObject Asset(GameObject gameObject)
        {
            gameObject.asset = true;
            return gameObject;
        }

        internal static T Clone<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            Copy(original is Component component ? component.gameObject : (GameObject)(Object)original, null, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(Members))
                    {
                        // Every field, private or not, is copied here, while Unity's Instantiate
                        // copies only serialized fields and leaves the rest at their initial
                        // values.
                        if (type == typeof(MonoBehaviour) || typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                        object value = field.GetValue(from);
                        field.SetValue(to, value is Object o && map.TryGetValue(o, out Object clone) ? clone : value);
                    }
            return (T)map[original];
        }

        static void Copy(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(parent == null ? from.name + "(Clone)" : from.name) { layer = from.layer };
            clone.transform.parent = parent;
            clone.transform.localPosition = from.transform.localPosition;
            clone.transform.localRotation = from.transform.localRotation;
            map[from] = clone;
            map[from.transform] = clone.transform;
            foreach (Component component in from.components.Where(c => !(c is Transform)))
                map[component] = clone.Add(component.GetType());
            foreach (Transform child in from.transform.children) Copy(child.gameObject, clone.transform, map);
            clone.SetActive(from.activeSelf);
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target is null || target.destroyed) return;
            if (delay > 0)
            {
                delayedDestroys.Add((target, clock + delay));
                return;
            }
            // Destruction takes effect at once here. Unity's Destroy removes the object only after
            // the current Update loop, so code later in the same frame still finds it there.
            target.destroyed = true;
            if (target is Component component)
            {
                component.gameObject.components.Remove(component);
                Components.Remove(component);
            }
            if (!(target is GameObject gameObject)) return;
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (Transform child in gameObject.transform.children.ToList()) Destroy(child.gameObject, 0);
            foreach (Component part in gameObject.components.ToList()) Destroy(part, 0);
        }
    }
}

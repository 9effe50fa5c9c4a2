// Part of the Unity stand-in: GameObject, Component and Behaviour (hierarchy, components, activation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isPlaceholder;   // a blank object standing in for a scene reference or prefab
        internal bool panelOnParent;   // a field's placeholder still directly under the object whose field it fills
        internal bool isAsset;         // a loaded prefab: not in the scene, runs nothing
        internal bool dontDestroyOnLoad;
        internal HashSet<Type> destroyedTypes;   // components destroyed on it: a placeholder does not make them again
        Transform m_Transform;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool inScene)
        {
            this.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            components.Add(m_Transform);
            isAsset = !inScene;
            if (inScene) Engine.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed || !activeSelfField) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) RunActivation(!was);
        }

        // Calls Awake/OnEnable (or OnDisable) on the subtree whose active state just changed.
        internal void RunActivation(bool activating)
        {
            var order = new List<GameObject>();
            Collect(this, order);
            foreach (GameObject go in order)
                foreach (Component c in go.components.ToList())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed || go.destroyed) continue;
                    if (activating)
                    {
                        if (!go.activeInHierarchy) break;
                        mb.ActivateNow();
                    }
                    else mb.DeactivateNow();
                }
        }
        static void Collect(GameObject go, List<GameObject> order)
        {
            order.Add(go);
            foreach (Transform child in go.m_Transform.children)
                if (child.gameObject.activeSelfField) Collect(child.gameObject, order);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) RunActivation(false);
            var all = new List<GameObject>();
            CollectAll(this, all);
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed) mb.DestroyCallbacks();
            m_Transform.SetParentSilently(null, false);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                Engine.Unregister(go);
            }
        }
        static void CollectAll(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.children.ToList()) CollectAll(child.gameObject, all);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (activeInHierarchy && !isPlaceholder && componentType != typeof(RectTransform)) lock (codeAdded) codeAdded.Add(componentType);
            return AddComponentInternal(componentType, true);
        }

        // Types that code adds to live objects itself: a prefab does not hold them. A RectTransform
        // is every UI object's transform, so code adding one to its own object does not count.
        static readonly HashSet<Type> codeAdded = new HashSet<Type>();

        internal Component AddComponentInternal(Type type, bool fill)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) { MakeRectTransform(); return m_Transform; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && FindComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponentInternal(req.m_Type0, fill);
            Component c = CreateComponent(type);
            // Placeholders stand in for what a scene or prefab hands in: an object being loaded
            // (not yet active) or a placeholder. A component that code adds to a live object gets none.
            if (fill && (!activeInHierarchy || isPlaceholder)) Serialization.FillPlaceholders(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.ActivateNow();
            return c;
        }

        // A new component instance attached to this object: no placeholders, no messages.
        internal Component CreateComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !isAsset) Engine.Register(mb);
            return c;
        }

        void MakeRectTransform()
        {
            if (m_Transform is RectTransform) return;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyLocal(m_Transform);
            rt.TakeOver(m_Transform);
            components[components.IndexOf(m_Transform)] = rt;
            m_Transform.destroyed = true;
            m_Transform = rt;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        bool CanAddOnTheSpot(Type t)
        {
            lock (codeAdded) if (codeAdded.Contains(t)) return false;
            if (destroyedTypes != null && destroyedTypes.Any(d => t.IsAssignableFrom(d))) return false;
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t != typeof(Transform);
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            if (c == null && isPlaceholder && CanAddOnTheSpot(type)) c = AddComponentInternal(type, true);
            return c;
        }
        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = FindInChildren(this, type, includeInactive);
            if (c == null && isPlaceholder && CanAddOnTheSpot(type)) c = AddComponentInternal(type, true);
            return c;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }
        // The object itself is always searched; its children only when active, unless asked.
        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            Component c = go.FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in go.m_Transform.children)
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy) continue;
                c = FindInChildren(child.gameObject, type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            AllInChildren(this, includeInactive, results);
        }
        static void AllInChildren<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            results.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.m_Transform.children) AllInChildren(child.gameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.components)
                    if (c is T found) return found;
            }
            return default(T);
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (go.name != parts[0] || !go.activeInHierarchy || (rooted && go.transform.m_Parent != null)) continue;
                    Transform r = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                    if (r != null && r.gameObject.activeInHierarchy) return r.gameObject;
                }
                return null;
            }
            return Engine.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour mb)
            {
                mb.DeactivateNow();
                mb.DestroyCallbacks();
            }
            m_GameObject.components.Remove(this);
            (m_GameObject.destroyedTypes ?? (m_GameObject.destroyedTypes = new HashSet<Type>())).Add(GetType());
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && !destroyed)
                {
                    if (value) mb.ActivateNow(); else mb.DeactivateNow(false);
                }
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && !destroyed && gameObject.activeInHierarchy; } }
    }
}

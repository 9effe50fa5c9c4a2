// Part of the Unity stand-in: UnityEngine.Object (null rule, Instantiate, Destroy, Find) and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string m_Name = "";
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other) { return CompareBaseObjects(this, other as Object) && (other == null || other is Object); }

        static bool Alive(Object o) { return !o.destroyed; }
        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull && bNull) return true;
            if (bNull) return !Alive(a);
            if (aNull) return !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if ((object)obj == null || obj.destroyed) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    // Copies an object tree as Instantiate does: serialized field values, references into the tree remapped.
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = (Object)MemberwiseCopy(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(srcRoot, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            root.name = srcRoot.name + "(Clone)";
            Transform t = root.transform;
            if (parent != null) t.SetParentSilently(parent, worldSpace && position == null);
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            if (root.activeInHierarchy) root.RunActivation(true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, true);
            go.activeSelfField = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isPlaceholder = src.isPlaceholder;
            go.transform.CopyLocal(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = go.CreateComponent(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentSilently(go.transform, false);
            }
            return go;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabledField = b.enabledField;
            foreach (FieldInfo f in Serialization.SerializedFields(src.GetType()))
            {
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    // Of an event only its persistent calls are copied, each to the copy of its target.
                    if (f.GetValue(src) is Events.UnityEventBase from)
                        foreach (Delegate d in from.persistent)
                            ((Events.UnityEventBase)f.GetValue(dst)).persistent.Add(d.Target is Object t && map.TryGetValue(t, out Object m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
                    continue;
                }
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(CopyValue(e, map, depth + 1));
                return r;
            }
            if (t.IsSerializable && depth < 8 && !(v is Delegate) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object r = MemberwiseCopy(v);
                foreach (FieldInfo f in Serialization.SerializedFields(t))
                    f.SetValue(r, CopyValue(f.GetValue(v), map, depth + 1));
                return r;
            }
            return v;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object MemberwiseCopy(object o) { return memberwise.Invoke(o, null); }
    }

    // Which fields Unity serializes, and the blank objects that stand in for what a scene or prefab would hand in.
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        list.Add(f);
                    }
                fields = list.ToArray();
                cache[type] = fields;
                return fields;
            }
        }

        const int MaxDepth = 3;
        static int depth;
        static readonly HashSet<Type> filling = new HashSet<Type>();

        // Fills the null serialized fields of a newly added component as the scene would.
        internal static void FillPlaceholders(Component c)
        {
            Type type = c.GetType();
            if (depth >= MaxDepth || filling.Contains(type)) return;
            depth++;
            filling.Add(type);
            try
            {
                foreach (FieldInfo f in SerializedFields(type))
                {
                    bool engineField = f.DeclaringType.Namespace != null && f.DeclaringType.Namespace.StartsWith("UnityEngine");
                    var mark = (PlaceholderAttribute)Attribute.GetCustomAttribute(f, typeof(PlaceholderAttribute));
                    if (engineField && mark == null) continue;
                    if (f.GetValue(c) != null) continue;
                    object value = Blank(f.FieldType, mark?.name ?? f.Name, c.gameObject);
                    if (value != null) f.SetValue(c, value);
                }
            }
            finally { filling.Remove(type); depth--; }
        }

        static object Blank(Type ft, string name, GameObject owner)
        {
            if (ft == typeof(string)) return "";
            // A reference back to a component being filled is the scene's own object, which the host sets.
            if (filling.Contains(ft) || (ft.IsArray && filling.Contains(ft.GetElementType()))) return null;
            if (IsSceneRef(ft)) return Placeholder(ft, name, owner);
            if (ft == typeof(Sprite[]) || ft == typeof(List<Sprite>))
            {
                // The prefab's art: ten blank sprites, as an array of references gets ten placeholders.
                var sprites = new List<Sprite>();
                for (int i = 0; i < 10; i++) { Sprite sprite = Sprite.Create(null, new Rect(), Vector2.zero); sprite.name = name + " (" + i + ")"; sprites.Add(sprite); }
                return ft.IsArray ? (object)sprites.ToArray() : sprites;
            }
            if (ft.IsArray)
            {
                Type et = ft.GetElementType();
                if (IsSceneRef(et))
                {
                    Array arr = Array.CreateInstance(et, 10);
                    for (int i = 0; i < 10; i++) arr.SetValue(Placeholder(et, name + " (" + i + ")", owner), i);
                    return arr;
                }
                return Array.CreateInstance(et, 0);
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                && (typeof(Events.UnityEventBase).IsAssignableFrom(ft) || (ft.IsSerializable && !(ft.Namespace ?? "").StartsWith("System")))
                && ft.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(ft);
            return null;
        }

        static bool IsSceneRef(Type t)
        {
            return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        }

        static Object Placeholder(Type t, string name, GameObject owner)
        {
            var go = new GameObject(name, t == typeof(RectTransform) || owner.transform is RectTransform, !owner.isAsset);
            go.isPlaceholder = true;
            go.panelOnParent = true;
            go.transform.SetParentSilently(owner.transform, false);
            Object result = go;
            if (t == typeof(Transform) || t == typeof(RectTransform)) result = go.transform;
            else if (t != typeof(GameObject)) result = go.AddComponentInternal(t, true);
            if (go.activeInHierarchy) go.RunActivation(true);
            return result;
        }
    }

    // Marks a stand-in field that a Unity scene always sets (it gets a placeholder).
    [AttributeUsage(AttributeTargets.Field)]
    sealed class PlaceholderAttribute : Attribute
    {
        public readonly string name;
        public PlaceholderAttribute(string name = null) { this.name = name; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    public sealed class ColorUsageAttribute : PropertyAttribute { public readonly bool showAlpha; public ColorUsageAttribute(bool showAlpha) { this.showAlpha = showAlpha; } }
}

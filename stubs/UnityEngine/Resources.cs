// Part of the Unity stand-in: Resources.Load from files under Engine.ResourcesPath, TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }
        static void Call(ScriptableObject so, string name)
        {
            for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null) { Messages.Call(so, mi); return; }
            }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (cache.TryGetValue((path, systemTypeInstance), out Object hit) && hit) return hit;
            // Unlike Unity, which gives null for a path with no asset, this stub still returns a
            // blank GameObject, component, 2x2 Texture2D, Material or new instance when no file
            // exists; only TextAsset, ScriptableObject and abstract types give null.
            Object asset = Make(path, systemTypeInstance);
            if (asset != null) cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        // The file under ResourcesPath named as the path, whatever its extension.
        static string FindFile(string path)
        {
            string full = Path.Combine(Engine.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
        }

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string file = FindFile(path);
            Object asset;
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                if (file == null) return null;
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                // Fields are filled by reading the file as JSON rather than from a serialized
                // Unity asset.
                JsonConvert.PopulateObject(File.ReadAllText(file), so, new JsonSerializerSettings { ContractResolver = new UnityFieldsResolver() });
                asset = so;
            }
            else if (type == typeof(GameObject) || type == typeof(Object))
            {
                // a blank prefab: not in the scene; copies made from it add components when asked for them
                asset = new GameObject(name, false, false) { isPlaceholder = true };
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name, false, false) { isPlaceholder = true };
                asset = go.GetComponent(type);
            }
            else if (type == typeof(Texture2D)) asset = new Texture2D(2, 2);
            else if (type == typeof(Material)) asset = new Material((Shader)null);
            else if (type.IsAbstract) return null;
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }

    // Reads JSON into the fields Unity would serialize: public ones and [SerializeField] private ones.
    class UnityFieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return Serialization.SerializedFields(objectType).Cast<MemberInfo>().ToList();
        }
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Writable = true;
            p.Readable = true;
            return p;
        }
    }
}

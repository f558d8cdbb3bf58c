// Stand-in for the Unity engine: assets and Resources.Load. The game's data files live in a
// Resources folder beside the program: a TextAsset is a .json/.txt/.bytes file, a ScriptableObject
// asset or a prefab is a .json file of its serialized fields (a prefab: name, active, layer, components
// with their type and fields, children; a field naming "./Child" refers to that child), and art (Sprite, AudioClip, Texture2D) is a blank
// placeholder named after its path. Object.Instantiate copies a GameObject as Unity does: the
// serialized fields are copied and references inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public class AudioClip : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The folder the assets are read from: Resources beside the program.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object asset) && asset != null) return asset;
            asset = Read(path, type);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset;
        }

        private static Object Read(string path, Type type)
        {
            // Art comes back as a blank placeholder for any path, even one with no file; Unity's
            // Load returns null there.
            if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture2D))
                return (Object)Activator.CreateInstance(type, true);
            string file = Find(path);
            if (file == null) return null;
            string text = File.ReadAllText(file);
            // Loading as Object gives the file's text even for a prefab or ScriptableObject file;
            // Unity returns the asset the path holds.
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(text);
            if (type == typeof(GameObject)) return AssetSerialization.Prefab(JObject.Parse(text), null);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = (ScriptableObject)Activator.CreateInstance(type, true);
                AssetSerialization.Populate(asset, JObject.Parse(text));
                return asset;
            }
            return null;
        }

        private static string Find(string path)
        {
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }
    }

    /// <summary>Unity's serialization rules: public fields and [SerializeField] ones, not properties.</summary>
    internal static class AssetSerialization
    {
        private class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo f in Fields(objectType)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract contract = base.CreateContract(objectType);
                if (typeof(Object).IsAssignableFrom(objectType)) contract.Converter = new AssetReference();
                return contract;
            }
        }

        /// <summary>A reference to an asset is written as its Resources path.</summary>
        private class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.Value is string child && child.StartsWith("./")) return Child(child.Substring(2), objectType);
                return reader.Value is string path ? Resources.Load(path, objectType) : null;
            }

            /// <summary>In a prefab, "./Name" is a child of the object whose component is being read.</summary>
            private static object Child(string name, Type objectType)
            {
                Transform t = reading.transform.Find(name);
                return t == null ? null : objectType == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteValue(((Object)value).name); }
        }

        private static GameObject reading;

        private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new Resolver() });

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                if (t.Assembly != typeof(Object).Assembly || t.IsValueType || IsEngineComponent(t))
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        /// <summary>Stand-in components (Image, Text...) keep their serialized state too.</summary>
        private static bool IsEngineComponent(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && t != typeof(Component) && t != typeof(Behaviour)
                && t != typeof(MonoBehaviour) && t != typeof(Transform);
        }

        internal static void Populate(object target, JObject fields)
        {
            using (JsonReader reader = fields.CreateReader()) serializer.Populate(reader, target);
        }

        /// <summary>Builds a prefab, kept out of the scene, from its JSON description.</summary>
        internal static GameObject Prefab(JObject json, Transform parent)
        {
            bool rect = json["components"]?.Any(c => (string)c["type"] == typeof(RectTransform).FullName) == true;
            var go = new GameObject((string)json["name"] ?? "Prefab", false, rect ? new[] { typeof(RectTransform) } : new Type[0]);
            go.transform.SetParent(parent, false);
            if (json["active"] != null && !(bool)json["active"]) go.SetActive(false);
            go.layer = (int?)json["layer"] ?? 0;
            foreach (JObject child in (JArray)json["children"] ?? new JArray()) Prefab(child, go.transform);
            GameObject outer = reading;
            foreach (JObject c in (JArray)json["components"] ?? new JArray())
            {
                reading = go;
                Type type = FindType((string)c["type"]);
                Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
                if (c["fields"] is JObject f) Populate(component, f);
            }
            reading = outer;
            return go;
        }

        private static Type FindType(string name)
        {
            var seen = new HashSet<string>();
            var assemblies = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (assemblies.Count > 0)
            {
                Assembly a = assemblies.Dequeue();
                if (!seen.Add(a.FullName)) continue;
                Type t = a.GetType(name);
                if (t != null) return t;
                foreach (AssemblyName reference in a.GetReferencedAssemblies())
                    if (!seen.Contains(reference.FullName)) assemblies.Enqueue(Assembly.Load(reference));
            }
            throw new ArgumentException("No component type " + name);
        }
    }

    internal static class Cloning
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                CopyFields(asset, copy, new Dictionary<Object, Object>());
                copy.name = asset.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && c.GetType() != typeof(Transform)) CopyFields(c, pair.Value, map);
            root.transform.SetParent(parent, false);
            root.SetActive(source.activeSelf);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            copy.tag = source.tag;
            copy.layer = source.layer;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.isDestroyed) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            // As Unity's serializer does, a null string comes out of a copy as an empty one.
            foreach (FieldInfo f in AssetSerialization.Fields(from.GetType()))
                f.SetValue(to, f.FieldType == typeof(string) ? f.GetValue(from) ?? "" : CopyValue(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value.GetType().IsSerializable)
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}

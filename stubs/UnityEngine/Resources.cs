// Stand-in for UnityEngine.Resources and TextAsset (the Unity engine is not part of this project).
// Data is read from the Resources folder beside the program: text at <path>.xml|.json|.txt|.bytes|.csv
// is a TextAsset, and a ScriptableObject's fields are read from <path>.json. A component or GameObject
// path gives a prefab template (filled as scene data would fill it; it holds the game's class named after the
// path's last part, or before its last '_', when that class is of the type asked for) that Instantiate copies. Any other
// asset is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".xml", ".json", ".txt", ".bytes", ".csv" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        internal static void Reset() { s_Loaded.Clear(); }

        internal static string FindFile(string path, params string[] extensions)
        {
            foreach (var ext in extensions)
            {
                var file = Path.Combine(EngineHost.DataRoot, path + ext);
                if (File.Exists(file)) return file;
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (s_Loaded.TryGetValue(key, out asset) && asset) return asset;
            asset = Create(path, systemTypeInstance);
            s_Loaded[key] = asset;
            return asset;
        }

        static Object Create(string path, Type type)
        {
            string name = path.Split('/').Last();
            string textFile = FindFile(path, TextExtensions);
            if ((type == typeof(TextAsset) || type == typeof(Object)) && textFile != null)
            {
                return new TextAsset(File.ReadAllText(textFile)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var asset = (ScriptableObject)Serializer.NewInstance(type);
                asset.name = name;
                string json = FindFile(path, ".json");
                if (json != null) Populate(asset, File.ReadAllText(json));
                Serializer.Fill(asset, 0);
                asset.EngineCreate();
                return asset;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                var template = new GameObject(name, true);
                // A prefab whose name is a class of the game (of the type asked for) holds that class, as a scene's root does.
                Type prefabType = typeof(Component).IsAssignableFrom(type) ? Serializer.FindGameType(name) : null;
                // A prefab named <Class>_<suffix> (a variant, e.g. ShootingStarVFX_V2) holds <Class> the same way.
                if ((prefabType == null || !type.IsAssignableFrom(prefabType)) && typeof(Component).IsAssignableFrom(type) && name.Contains('_')) prefabType = Serializer.FindGameType(name.Substring(0, name.LastIndexOf('_')));
                if (prefabType == null || !type.IsAssignableFrom(prefabType)) prefabType = type;
                Component component = type == typeof(GameObject) || type == typeof(Object) ? null : template.AddComponent(prefabType);
                Serializer.FillObject(template, 0);
                return component != null ? (Object)component : template;
            }
            if (type == typeof(TextAsset)) return null;
            return Serializer.Placeholder(type, name);
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            request.m_Work = op =>
            {
                request.m_Asset = Load(path, type);
                return true;
            };
            EngineHost.AddOperation(request);
            return request;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(EngineHost.DataRoot, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'))
                .Distinct().Select(p => Load<T>(p)).Where(a => a != null).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            EngineHost.AddOperation(operation);
            return operation;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in s_Loaded.Where(p => p.Value == assetToUnload).ToArray()) s_Loaded.Remove(pair.Key);
        }

        // Reads the serialized fields of an object from JSON, as Unity's serializer would.
        internal static void Populate(object target, string json)
        {
            JsonConvert.PopulateObject(json, target, new JsonSerializerSettings { ContractResolver = new FieldResolver() });
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serializer.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}

// Stand-in for UnityEngine.Resources: Load reads <repo>/Resources/<path>.* from disk. Text files
// (xml, txt, yarn) come back as TextAsset; a .json file becomes the ScriptableObject its "$type"
// names, fields filled by name (readonly ones too), a nested object of a derived class by its own
// "$type", another asset referenced by its path (a dictionary keyed by assets as an object whose
// keys are their paths); missing art (sprite, texture, audio clip) is a blank placeholder, a
// missing prefab (a GameObject or a component on one) a blank template that the host's scene
// builder completes. Fill fills a scene object's fields from such a file the same way, an object of
// the scene coming by its path there. FindObjectsOfTypeAll sees every object: inactive ones, prefab
// templates and loaded assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static string s_Root;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The Resources folder; found by walking up from the working and program folders.</summary>
        public static string Root
        {
            get
            {
                if (s_Root == null)
                    s_Root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
                return s_Root;
            }
        }

        static string FindRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
                    return Path.Combine(d.FullName, "Resources");
            return null;
        }

        internal static void Clear()
        {
            s_Cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            Object asset;
            if (!s_Cache.TryGetValue(path, out asset) || asset == null)
            {
                asset = ReadAsset(path, type);
                if (asset != null)
                    s_Cache[path] = asset;
            }
            if (asset != null && !type.IsInstanceOfType(asset))
            {
                // Another kind of asset at this path; art of the asked kind is missing here.
                string key = path + "|" + type.Name;
                if (!s_Cache.TryGetValue(key, out asset))
                    s_Cache[key] = asset = Placeholder(Path.GetFileName(path), type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = Engine.FindObjects(type, true);
            var result = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                result[i] = found[i];
            return result;
        }

        static Object ReadAsset(string path, Type type)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            string found = Directory.Exists(dir)
                ? Directory.GetFiles(dir, file + ".*").OrderBy(f => f.Length).FirstOrDefault(f => Path.GetFileName(f).Split('.')[0] == file)
                : null;
            if (found == null)
                return Placeholder(file, type);
            if (found.EndsWith(".json"))
                return ReadJsonAsset(file, File.ReadAllText(found), type);
            return new TextAsset(File.ReadAllText(found)) { name = file };
        }

        /// <summary>Missing art is a blank stand-in, a missing prefab a blank template; a missing asset of any other kind is null.</summary>
        static Object Placeholder(string name, Type type)
        {
            Object asset = null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = Engine.CreateAssets(() => new GameObject(name));
                return type == typeof(GameObject) ? (Object)prefab : prefab.AddComponent(type);
            }
            if (type == typeof(Sprite))
                asset = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture))
                asset = new Texture2D(1, 1);
            else if (type == typeof(AudioClip))
                asset = new AudioClip();
            if (asset != null)
                asset.name = name;
            return asset;
        }

        static Object ReadJsonAsset(string name, string json, Type requested)
        {
            var data = JObject.Parse(json);
            var typeName = (string)data["$type"];
            data.Remove("$type");
            var type = typeName == null ? requested : FindType(typeName);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Asset " + name + ": unknown type " + typeName);
                return null;
            }
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerializedFields(asset, 0);
            asset.name = name;
            using (var reader = data.CreateReader())
                Serializer.Populate(reader, asset);
            ScriptableObject.Enable(asset);
            return asset;
        }

        internal static Type FindType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = assembly.GetType(name, false);
                if (t != null)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Fills a scene object's serialized fields from Resources/PATH.json, as a scene file holds a
        /// component's values: what asset files hold, and an object or component of the scene by
        /// its path there, found by the scene builder's lookup.
        /// </summary>
        public static void Fill(object target, string path, Func<string, GameObject> sceneObject)
        {
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(Path.Combine(Root, path + ".json")))))
                CreateSerializer(sceneObject).Populate(reader, target);
        }

        static JsonSerializer s_Serializer;

        /// <summary>Fills the fields a Unity asset serializes, readonly ones too, and turns asset paths into assets.</summary>
        static JsonSerializer Serializer
        {
            get
            {
                if (s_Serializer == null)
                    s_Serializer = CreateSerializer(null);
                return s_Serializer;
            }
        }

        static JsonSerializer CreateSerializer(Func<string, GameObject> sceneObject)
        {
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new FieldResolver(),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new TypeBinder()
            });
            serializer.Converters.Add(new AssetReferenceConverter(sceneObject));
            serializer.Converters.Add(new AssetKeyedDictionaryConverter());
            serializer.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
            return serializer;
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.ValueProvider = new ReflectionValueProvider(member);
                property.Writable = true;
                property.Readable = true;
                return property;
            }
        }

        class TypeBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName)
            {
                return FindType(typeName);
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }
        }

        /// <summary>An asset by its path; in a scene's values, an object or component of the scene by its path there.</summary>
        class AssetReferenceConverter : JsonConverter
        {
            readonly Func<string, GameObject> m_SceneObject;

            public AssetReferenceConverter(Func<string, GameObject> sceneObject)
            {
                m_SceneObject = sceneObject;
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;
                var path = (string)reader.Value;
                if (m_SceneObject != null && objectType == typeof(GameObject))
                    return m_SceneObject(path);
                if (m_SceneObject != null && typeof(Component).IsAssignableFrom(objectType))
                    return m_SceneObject(path).GetComponent(objectType);
                var asset = Load(path, objectType);
                if (asset == null)
                    Debug.LogError("Asset reference '" + path + "' is not a " + objectType.Name);
                return asset;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(((Object)value).name);
            }
        }
    }

    /// <summary>A Dictionary whose keys are assets: a JSON object keyed by the assets' paths.</summary>
    class AssetKeyedDictionaryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>)
                && typeof(Object).IsAssignableFrom(objectType.GetGenericArguments()[0]);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var types = objectType.GetGenericArguments();
            var dictionary = (System.Collections.IDictionary)Activator.CreateInstance(objectType);
            foreach (var pair in JObject.Load(reader).Properties())
                dictionary.Add(Resources.Load(pair.Name, types[0]), pair.Value.ToObject(types[1], serializer));
            return dictionary;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset()
        {
            m_Text = "";
        }

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}

// Stand-in for AssetBundle, its manifest and Caching: a bundle is a JSON file of named assets; the cache is a folder of files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// In this stub only Parse or default can produce a value, while Unity's Hash128 also has
    /// public constructors.
    /// </summary>
    public readonly record struct Hash128
    {
        private readonly ulong _high, _low;

        private Hash128(ulong high, ulong low)
        {
            _high = high;
            _low = low;
        }

        public static Hash128 Parse(string hashString) =>
            new Hash128(Convert.ToUInt64(hashString[..16], 16), Convert.ToUInt64(hashString[16..32], 16));

        public override string ToString() => $"{_high:x16}{_low:x16}";
    }

    public struct CachedAssetBundle
    {
        public string name { get; }
        public Hash128 hash { get; }

        public CachedAssetBundle(string name, Hash128 hash)
        {
            this.name = name;
            this.hash = hash;
        }
    }

    /// <summary>Each stored version is the file Cache/&lt;name&gt;/&lt;hash&gt; in the data folder.</summary>
    public static class Caching
    {
        private static string Folder(string name) => Path.Combine(Application.dataPath, "Cache", name);
        internal static string PathOf(CachedAssetBundle bundle) => Path.Combine(Folder(bundle.name), bundle.hash.ToString());

        public static bool IsVersionCached(CachedAssetBundle cachedBundle) => File.Exists(PathOf(cachedBundle));

        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            if (Directory.Exists(Folder(assetBundleName)))
                outCachedVersions.AddRange(Directory.GetFiles(Folder(assetBundleName)).Select(f => Hash128.Parse(Path.GetFileName(f))));
        }

        public static bool ClearCachedVersion(string assetBundleName, Hash128 hash)
        {
            var file = PathOf(new CachedAssetBundle(assetBundleName, hash));
            if (!File.Exists(file))
                return false;
            File.Delete(file);
            return true;
        }

        internal static void Store(CachedAssetBundle bundle, byte[] data)
        {
            Directory.CreateDirectory(Folder(bundle.name));
            File.WriteAllBytes(PathOf(bundle), data);
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string> _hashes;

        internal AssetBundleManifest(Dictionary<string, string> hashes) => _hashes = hashes;

        public Hash128 GetAssetBundleHash(string assetBundleName) =>
            _hashes.TryGetValue(assetBundleName, out var hash) ? Hash128.Parse(hash) : default;
    }

    /// <summary>
    /// Assets are built on first load: a JSON string is a TextAsset, {"width","height"} a blank Texture2D,
    /// "AssetBundleManifest" the manifest, any other object an asset GameObject.
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private JObject _assets;
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        internal AssetBundle(string json) => _assets = JObject.Parse(json);

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!_loaded.TryGetValue(name, out var asset) && _assets?[name] is JToken json)
                _loaded[name] = asset = json.Type == JTokenType.String ? new TextAsset((string)json)
                    : name == "AssetBundleManifest" ? new AssetBundleManifest(json.ToObject<Dictionary<string, string>>())
                    : json["width"] != null ? new Texture2D { name = name }
                    : Build((JObject)json, null);
            return asset as T;
        }

        private static GameObject Build(JObject json, Transform parent)
        {
            var go = Prefab.Create((string)json["name"]);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = json["position"]?.ToObject<Vector3>() ?? Vector3.zero;
            go.transform.localScale = json["scale"]?.ToObject<Vector3>() ?? Vector3.one;
            foreach (JObject data in json["components"] ?? new JArray())
            {
                var type = FindType((string)data["type"]);
                var component = go.GetComponent(type) ?? go.AddComponent(type);
                foreach (var value in data.Properties().Where(p => p.Name != "type"))
                    Set(component, value);
            }
            foreach (JObject child in json["children"] ?? new JArray())
                Build(child, go.transform);
            go.SetActive((bool?)json["active"] ?? true);
            return go;
        }

        private static void Set(Component component, JProperty value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                if (type.GetField(value.Name, flags) is FieldInfo field && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                {
                    field.SetValue(component, value.Value.ToObject(field.FieldType));
                    return;
                }
                if (type.GetProperty(value.Name, flags) is PropertyInfo property && property.SetMethod?.IsPublic == true)
                {
                    property.SetValue(component, value.Value.ToObject(property.PropertyType));
                    return;
                }
            }
        }

        private static Type FindType(string name)
        {
            if (!_types.TryGetValue(name, out var type))
                _types[name] = type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(t => (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
            return type;
        }
    }
}

// Stand-in for Unity's plain assets, Resources and JsonUtility: text assets from <output>/Resources, blank textures.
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
        public string text { get; }

        public TextAsset(string text) => this.text = text;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>Only text assets exist here: `path`.txt under the Resources folder beside the game.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
            return systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    /// <summary>As Unity's: public and [SerializeField] fields only.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        /// <summary>
        /// Json.NET here also fills Dictionary fields and top-level arrays, which Unity's
        /// JsonUtility does not support.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, _settings);

        private class FieldsResolver : DefaultContractResolver
        {
            /// <summary>
            /// This reflection call does not return private [SerializeField] fields declared in a
            /// base class, so they stay unset; Unity fills them.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) => type
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).ToList<MemberInfo>();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
            {
                var property = base.CreateProperty(member, serialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}

// Stand-in for UnityEngine.JsonUtility (UnityEngine.JSONSerializeModule), handed on to Newtonsoft.Json
// with Unity's rules: public fields and [SerializeField] non-public ones (inherited ones too),
// nested [Serializable] types, arrays and lists, enums as numbers; properties, static, readonly and
// [NonSerialized] fields, dictionaries and engine object references are left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = new List<JsonProperty>();
                var names = new HashSet<string>();
                for (Type? t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType) || !names.Add(f.Name)) continue;
                        JsonProperty p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        p.ObjectCreationHandling = f.FieldType.IsArray || IsList(f.FieldType) ? ObjectCreationHandling.Replace : null;
                        props.Add(p);
                    }
                return props;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsArray || IsList(objectType) || objectType.IsPrimitive || objectType.IsEnum || objectType == typeof(string)) return base.CreateContract(objectType);
                return CreateObjectContract(objectType);
            }

            private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

            private static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType()!.IsArray && !IsList(t.GetElementType()!) && Serializable(t.GetElementType()!);
                if (IsList(t)) { Type e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && Serializable(e); }
                if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.Assembly == typeof(object).Assembly) return false;
                return t.IsValueType && t.Namespace == typeof(Vector3).Namespace && t.Assembly == typeof(Vector3).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        private static readonly JsonSerializer _serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MaxDepth = 10,
        });

        public static string ToJson(object? obj) => ToJson(obj, false);
        public static string ToJson(object? obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                _serializer.Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T))!;
        public static object? FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Activator.CreateInstance(type, nonPublic: true)!;
            Populate(json, target);
            return target;
        }

        /// <summary>Fills an existing object from JSON: fields the JSON leaves out keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            Populate(json, objectToOverwrite);
        }

        private static void Populate(string json, object target)
        {
            try
            {
                using var r = new JsonTextReader(new StringReader(json));
                _serializer.Populate(r, target);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
    }
}

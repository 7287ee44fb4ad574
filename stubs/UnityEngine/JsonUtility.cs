// Stand-in for UnityEngine.JsonUtility (JSONSerializeModule): Unity's field rules, handed on to Newtonsoft.Json.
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
                var chain = new List<Type>();
                for (Type? t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)) continue;
                        JsonProperty p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        p.ObjectCreationHandling = f.FieldType.IsArray || IsList(f.FieldType) ? ObjectCreationHandling.Replace : null;
                        p.ValueProvider = new NullAsEmpty(p.ValueProvider!, f.FieldType);
                        if (f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum) p.Converter = StructInPlace.Instance;
                        if (!names.Add(f.Name)) props.RemoveAll(old => old.PropertyName == f.Name);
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

        /// <summary>A null string, array, list or nested object becomes an empty one, as Unity's serialiser makes it.</summary>
        private sealed class NullAsEmpty : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;
            public NullAsEmpty(IValueProvider inner, Type type) { _inner = inner; _type = type; }
            public void SetValue(object target, object? value) => _inner.SetValue(target, value);
            public object? GetValue(object target)
            {
                object? v = _inner.GetValue(target);
                if (v != null) return v;
                v = _type == typeof(string) ? "" : _type.IsArray ? Array.CreateInstance(_type.GetElementType()!, 0) : Activator.CreateInstance(_type, nonPublic: true);
                _inner.SetValue(target, v);
                return v;
            }
        }

        /// <summary>Fills a struct field in place, so fields the JSON leaves out keep their values.</summary>
        private sealed class StructInPlace : JsonConverter
        {
            public static readonly StructInPlace Instance = new();
            public override bool CanWrite => false;
            public override bool CanConvert(Type objectType) => objectType.IsValueType;
            public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
            {
                object target = existingValue ?? Activator.CreateInstance(objectType)!;
                if (reader.TokenType == JsonToken.StartObject) serializer.Populate(reader, target);
                else reader.Skip();
                return target;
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

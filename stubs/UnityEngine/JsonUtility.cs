// Stand-in for the Unity engine: JsonUtility over System.Text.Json (written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Compact = CreateOptions(false);
        private static readonly JsonSerializerOptions Pretty = CreateOptions(true);

        private static JsonSerializerOptions CreateOptions(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                WriteIndented = indented,
                PropertyNamingPolicy = null,
                UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            options.MakeReadOnly();
            return options;
        }

        private static void FieldsOnly(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object) return;
            Type type = typeInfo.Type;
            typeInfo.Properties.Clear();
            if (type.IsClass && !type.IsAbstract && type != typeof(string))
                typeInfo.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);

            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            HashSet<string> seen = new HashSet<string>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) continue;
                    if (!seen.Add(field.Name)) continue;
                    FieldInfo f = field;
                    JsonPropertyInfo prop = typeInfo.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    prop.Get = obj => f.GetValue(obj);
                    prop.Set = (obj, value) => f.SetValue(obj, value);
                    typeInfo.Properties.Add(prop);
                }
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonSerializer.Deserialize(json, type, Compact);
        }
    }
}

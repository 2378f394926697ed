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
		static readonly JsonSerializerOptions options = CreateOptions();

		static JsonSerializerOptions CreateOptions()
		{
			DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(FieldsOnly);
			JsonSerializerOptions created = new JsonSerializerOptions
			{
				TypeInfoResolver = resolver,
				PropertyNamingPolicy = null,
				UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip,
				NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
			};
			created.MakeReadOnly();
			return created;
		}

		// The fields Instantiate copies, base class fields first.
		static void FieldsOnly(JsonTypeInfo typeInfo)
		{
			if (typeInfo.Kind != JsonTypeInfoKind.Object) return;
			Type type = typeInfo.Type;
			typeInfo.Properties.Clear();
			if (type.IsClass && !type.IsAbstract && type != typeof(string))
				typeInfo.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);

			HashSet<string> seen = new HashSet<string>();
			foreach (FieldInfo f in Cloner.SerializedFields(type))
			{
				if (!seen.Add(f.Name)) continue;
				JsonPropertyInfo prop = typeInfo.CreateJsonPropertyInfo(f.FieldType, f.Name);
				prop.Get = obj => f.GetValue(obj);
				prop.Set = (obj, value) => f.SetValue(obj, value);
				typeInfo.Properties.Add(prop);
			}
		}

		public static string ToJson(object obj)
		{
			if (obj == null) return string.Empty;
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			// Unity's FromJson rejects types derived from UnityEngine.Object, such as
			// MonoBehaviour, but this stub has no such check.
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}
}

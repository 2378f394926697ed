// Stand-in for the Unity engine: Instantiate, copying a hierarchy the way it is serialized (written
// for this project, not Unity's code). Public and [SerializeField] fields are copied; lists, arrays
// and [Serializable] values deep; references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the [Serializable] flag is how Unity tells what it copies

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Unity's Instantiate also copies other objects, such as ScriptableObjects or
			// materials, but this stub accepts only game objects and components and throws for
			// anything else.
			if (source == null) throw new ArgumentException("Only game objects and components can be instantiated.");

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			Runtime.suspended++;
			try
			{
				GameObject copy = CopyTree(source, null, map, created);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
					if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			}
			finally
			{
				Runtime.suspended--;
			}
			Runtime.WakeAll(created);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
		{
			GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			created.Add(copy);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			for (int i = 0; i < source.transform.childCount; i++)
				CopyTree(source.transform.GetChild(i).gameObject, copy.transform, map, created);
			return copy;
		}

		// Base class fields first, each class's in declaration order.
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				int at = 0;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Insert(at++, f);
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				if (!Serializable(f.FieldType)) continue;
				f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map));
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || (t.Attributes & TypeAttributes.Serializable) != 0;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract;
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = value as Object;
				if (ReferenceEquals(o, null)) return null;
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return value;
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				Array src = value as Array ?? Array.CreateInstance(e, 0);
				Array arr = Array.CreateInstance(e, src.Length);
				for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), e, map), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				if (value != null)
					foreach (object item in (IList)value) list.Add(CopyValue(item, e, map));
				return list;
			}
			if (type.IsValueType && type.Namespace == "UnityEngine") return value;
			object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			if (value != null) CopyFields(value, copy, map);
			return copy;
		}
	}
}

// Stand-in for Unity's serialised copy, used by Instantiate: field values with references into the copied tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		// Script fields as Unity serialises them; every field of a stand-in component (stubs keep their state in fields).
		public static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool stub = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (stub ? f.IsLiteral : !IsSerialized(f)) continue;
					f.SetValue(target, Copy(f.GetValue(source), map, stub, 0));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Assembly == engine && t.IsValueType) return true;
			return t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static object Copy(object value, Dictionary<Object, Object> map, bool stub, int depth)
		{
			// A null stays null, even in a script field of a serialisable class type; in the same
			// case Unity's copy holds a new empty instance.
			if (value == null) return null;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 7) return value;
			if (t.IsArray)
			{
				Array a = (Array)value;
				if (a.Rank != 1) return stub ? value : null;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), map, stub, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(Copy(item, map, stub, depth + 1));
				return list;
			}
			if (t.Assembly == engine || !t.IsSerializable || t.Assembly == typeof(object).Assembly) return value;
			object target = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(Flags))
					if (IsSerialized(f)) f.SetValue(target, Copy(f.GetValue(value), map, false, depth + 1));
			return target;
		}
	}
}

// Stand-in for Unity's engine: what the serializer gives a script's serialized fields on a blank prefab or scene
// object. Unity's serializer never leaves a serialized string, array, List<T> or [Serializable] class null: a
// blank prefab holds "" for a string, an empty array or list, and a new instance (its own fields filled alike,
// to Unity's depth of 7) for a serializable class; null elements of such arrays and lists are filled too.
// Object references stay null. Values the script's constructor set are kept, as the prefab would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class BlankFields
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 7;

		// The script's serialized fields (those of the script classes, not of the engine's own), as a blank prefab holds them.
		internal static void Fill(Component c)
		{
			if (!(c is MonoBehaviour))
				return;
			Fill(c, c.GetType(), 0);
		}

		static void Fill(object target, Type type, int depth)
		{
			for (Type t = type; (object)t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!IsSerialized(f))
						continue;
					object value = f.GetValue(target);
					object blank = Blank(f.FieldType, value, depth);
					if (!ReferenceEquals(blank, value) || f.FieldType.IsValueType && IsSerializableClass(f.FieldType))
						f.SetValue(target, blank);
				}
		}

		// A field that Unity's serializer stores: public or [SerializeField], not static, readonly, const or [NonSerialized].
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		// The value as the blank prefab holds it; null for a value that the serializer does not fill.
		static object Blank(Type type, object value, int depth)
		{
			if (type == typeof(string))
				return value ?? "";
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				if (type.GetArrayRank() != 1 || !IsElement(element))
					return value;
				Array array = (Array)value ?? Array.CreateInstance(element, 0);
				for (int i = 0; i < array.Length && Filled(element); i++)
					array.SetValue(Blank(element, array.GetValue(i), depth + 1), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				if (!IsElement(element))
					return value;
				IList list = (IList)value ?? (IList)Activator.CreateInstance(type);
				for (int i = 0; i < list.Count && Filled(element); i++)
					list[i] = Blank(element, list[i], depth + 1);
				return list;
			}
			if (!IsSerializableClass(type) || depth >= MaxDepth)
				return value;
			if (value == null)
				value = NewInstance(type);
			Fill(value, type, depth + 1);
			return value;
		}

		// A new instance as the serializer makes one: by its parameterless constructor, else with no constructor run.
		internal static object NewInstance(Type type)
		{
			return (object)type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
		}

		// An element type whose null or blank elements the serializer fills.
		static bool Filled(Type t)
		{
			return t == typeof(string) || IsSerializableClass(t);
		}

		// An array's or list's element type that the serializer stores: not itself a collection.
		static bool IsElement(Type t)
		{
			return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		// A [Serializable] class or struct of the game's or a library's own (not the engine's or the runtime's).
		static bool IsSerializableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsPrimitive && !t.IsEnum
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Object).Assembly
				&& !t.Assembly.GetName().Name.StartsWith("System");
		}
	}
}

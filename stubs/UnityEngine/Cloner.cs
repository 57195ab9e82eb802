// Stand-in for Unity's engine: Instantiate's copy of a hierarchy, with the component field values copied
// as Unity's serializer does (references into the copied hierarchy point at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Skip = new object();

		// The copy, active at once as Instantiate makes it; or, not to activate, inactive (a level's root being built).
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation, bool activate = true)
		{
			GameObject go = original as GameObject;
			Component component = original as Component;
			if ((object)component != null)
				go = component.gameObject;
			if ((object)go == null)
				return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Build(go, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			copy.name = go.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.localPosition = position.Value;
				copy.transform.localRotation = rotation;
			}
			if (!activate)
				copy.SetActiveRaw(false);
			else if (copy.activeSelf)
				PlayerLoop.ActivationChanged(copy, true);
			return (object)component != null ? map[component] : copy;
		}

		// A plain asset (TextAsset, Material, ...): a copy of its fields.
		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(), 0);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// The copies of the objects and their components, linked as the originals, not yet active.
		static GameObject Build(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, false, original.m_Placeholder);
			copy.SetActiveRaw(original.activeSelf);
			copy.tag = original.tag;
			copy.layer = original.layer;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.CopyLocal(original.transform);
			foreach (Component c in original.m_Components)
			{
				if (!c.IsAlive || c is Transform)
					continue;
				Component cc = PlayerLoop.CreateComponent(copy, c.GetType());
				if (c is Behaviour)
					((Behaviour)cc).m_EnabledRaw = ((Behaviour)c).m_EnabledRaw;
				map[c] = cc;
			}
			foreach (Transform child in original.transform.m_Children)
			{
				if (!child.IsAlive)
					continue;
				GameObject childCopy = Build(child.gameObject, map);
				childCopy.transform.m_Parent = copy.transform;
				copy.transform.m_Children.Add(childCopy.transform);
			}
			return copy;
		}

		static bool IsGameScript(Type t)
		{
			return t.Assembly.GetName().Name == "Assembly-CSharp";
		}

		// The game's scripts: public and [SerializeField] fields, as Unity serializes them (the others keep the
		// values the new script starts with). The stand-ins of the engine and libraries: all their fields.
		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; (object)t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform))
					continue;
				bool script = IsGameScript(t);
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (script && !BlankFields.IsSerialized(f))
						continue;
					object value = CopyValue(f.GetValue(from), map, depth, script);
					if (value != Skip)
						f.SetValue(to, value);
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool strict)
		{
			if (value == null)
				return null;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string)
				return value;
			if (depth > 7)
				return strict ? Skip : value;
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object v = CopyValue(array.GetValue(i), map, depth + 1, strict);
					copy.SetValue(v == Skip ? null : v, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					object v = CopyValue(item, map, depth + 1, strict);
					copy.Add(v == Skip ? null : v);
				}
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.GetName().Name.StartsWith("System") && t.Assembly != typeof(object).Assembly)
			{
				object copy = BlankFields.NewInstance(t);
				CopyFields(value, copy, t, map, depth + 1);
				return copy;
			}
			return strict ? Skip : value;
		}
	}
}

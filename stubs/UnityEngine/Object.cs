// Stand-in for Unity's engine (UnityEngine.Object): the base of every engine object, with Unity's
// rule that a destroyed object equals null, and Instantiate / Destroy / DontDestroyOnLoad / FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		readonly int m_InstanceID = ++s_NextInstanceID;
		string m_Name;
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		// Alive: not destroyed. A destroyed object compares equal to null.
		internal virtual bool IsAlive { get { return !m_Destroyed; } }

		public override string ToString()
		{
			return IsAlive ? (name ?? "") + " (" + GetType().FullName + ")" : "null";
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return CompareBaseObjects(this, (Object)other);
		}

		public override int GetHashCode() { return m_InstanceID; }

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = (object)a == null;
			bool bNull = (object)b == null;
			if (aNull && bNull)
				return true;
			if (bNull)
				return !a.IsAlive;
			if (aNull)
				return !b.IsAlive;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

		// Clones a GameObject with its whole hierarchy, components and their serialized field values;
		// a component's clone is the same component on the cloned hierarchy.
		public static Object Instantiate(Object original)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, null, Quaternion.identity);
		}

		// The clone's root placed at the world position and rotation.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, position, rotation);
		}

		// Destroys at the end of the frame (or after t seconds).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
				return;
			PlayerLoop.DestroyNow(obj);
		}

		// Keeps the object with its whole hierarchy through Application.LoadLevel (a root object: a child
		// goes with its parent).
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go == null)
				return;
			go.m_KeepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		// Active scene objects of the type (GameObjects, or components on active GameObjects).
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
			{
				if (!go.IsAlive || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (c.IsAlive && type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}
}

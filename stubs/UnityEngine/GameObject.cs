// Stand-in for Unity's engine: GameObject, a node of the scene graph holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		bool m_ActiveSelf = true;
		string m_Tag = "Untagged";

		// Blank stand-in for missing art or scene content: Find makes the children it lacks,
		// GetComponent adds the components it lacks. Clones and children of placeholders are placeholders.
		internal bool m_Placeholder;
		// A prefab (Resources.Load, bundle): outside the scene, gets no messages until instantiated.
		internal bool m_Asset;
		// Kept through Application.LoadLevel (DontDestroyOnLoad).
		internal bool m_KeepOnLoad;
		internal bool m_BeingDestroyed;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, false) { }

		internal GameObject(string name, bool asset, bool placeholder)
		{
			this.name = name;
			m_Asset = asset;
			m_Placeholder = placeholder;
			if (!asset)
				PlayerLoop.s_Objects.Add(this);
			m_Transform = (Transform)PlayerLoop.CreateComponent(this, typeof(Transform));
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		// Unity 4's shortcuts to the object's components.
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		public int layer { get; set; }

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf)
					return false;
				Transform parent = m_Transform.m_Parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		// Sets activeSelf without messages (a copy being built).
		internal void SetActiveRaw(bool value) { m_ActiveSelf = value; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				PlayerLoop.ActivationChanged(this, !was);
		}

		// ---- components ----

		public T GetComponent<T>()
		{
			object c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public Component GetComponent(Type type)
		{
			Component c = GetExisting(type);
			if ((object)c != null)
				return c;
			if (m_Placeholder && !m_Destroyed && CanAdd(type))
				return AddComponent(type);
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c.IsAlive && c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		// The first in self or the active children; a placeholder whose hierarchy lacks T gets it added, as GetComponent does.
		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			if (found.Length > 0)
				return found[0];
			return m_Placeholder ? GetComponent<T>() : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		// Self first, then the children depth first; inactive objects only with includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.m_Components)
				if (c.IsAlive && c is T)
					list.Add((T)(object)c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				CollectInChildren(child.gameObject, includeInactive, list);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds the component (and those it requires); on an active scene object its Awake and
		// OnEnable run now and its Start before its first Update.
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if ((object)t != null && GetExisting(t) == null)
						AddComponent(t);
			Component c = PlayerLoop.CreateComponent(this, componentType);
			if (!m_Asset && activeInHierarchy)
				PlayerLoop.Awaken(c);
			return c;
		}

		// Unity 4's AddComponent(className): the script class of that name.
		public Component AddComponent(string className)
		{
			Type t = FindType(className);
			if ((object)t == null || !typeof(Component).IsAssignableFrom(t))
			{
				Debug.LogError("AddComponent: script '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		internal Component GetExisting(Type type)
		{
			foreach (Component c in m_Components)
				if (c.IsAlive && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		static bool CanAdd(Type type)
		{
			return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
				&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour)
				&& type != typeof(Transform) && !type.ContainsGenericParameters;
		}

		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

		// A class by its name (or full name) among the loaded assemblies.
		internal static Type FindType(string name)
		{
			Type found;
			lock (s_TypesByName)
			{
				if (s_TypesByName.TryGetValue(name, out found))
					return found;
			}
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if ((object)t != null && (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				if ((object)found != null)
					break;
			}
			if ((object)found != null)
				lock (s_TypesByName)
					s_TypesByName[name] = found;
			return found;
		}

		// ---- finding ----

		// Finds an active object by name, or by path ("A/B/C"; "/A/B" from a root). A name that the
		// scene does not hold at all (not even inactive) is made as a blank child of the scene's root,
		// as missing scene content.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool fromRoot = name[0] == '/';
			string path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			bool held = false;
			foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
			{
				if (!go.IsAlive || go.name != first)
					continue;
				if (fromRoot && (object)go.m_Transform.m_Parent != null)
					continue;
				Transform t = rest == null ? go.m_Transform : go.m_Transform.FindPath(rest, false);
				if ((object)t == null)
					continue;
				if (t.gameObject.activeInHierarchy)
					return t.gameObject;
				held = true;
			}
			GameObject root = PlayerLoop.s_SceneRoot;
			if (held || root == null)
				return null;
			Transform made = (root.name == first && rest != null) ? root.m_Transform.Find(rest) : root.m_Transform.Find(path);
			return made == null || !made.gameObject.activeInHierarchy ? null : made.gameObject;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
				if (go.IsAlive && go.m_Tag == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the method of that name on every script of this object (not when inactive).
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Send(methodName, value);
			CheckReceiver(received, methodName, options);
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		// SendMessage to this object and all its active descendants.
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, value);
			CheckReceiver(received, methodName, options);
		}

		static bool Broadcast(GameObject go, string methodName, object value)
		{
			bool received = go.Send(methodName, value);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				received |= Broadcast(child.gameObject, methodName, value);
			return received;
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		// SendMessage to this object and each of its ancestors.
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				received |= t.gameObject.Send(methodName, value);
			CheckReceiver(received, methodName, options);
		}

		bool Send(string methodName, object value)
		{
			if (m_Destroyed || !activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && c.IsAlive)
					received |= Messages.Send((MonoBehaviour)c, methodName, value);
			return received;
		}

		void CheckReceiver(bool received, string methodName, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}

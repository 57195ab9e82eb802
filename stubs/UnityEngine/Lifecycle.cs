// Stand-in for Unity's engine: the life of scene objects: adding components, Awake/OnEnable/OnDisable
// as objects and scripts become active or not, Destroy at the end of the frame and OnDestroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();        // scene objects
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>(); // their scripts
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		// The level's root script is being added: scene content, whose serialized fields the scene file fills.
		static bool s_BuildingScene;

		// Builds the component on the object (its constructor already sees gameObject); no messages yet.
		internal static Component CreateComponent(GameObject go, Type type)
		{
			GameObject previous = Component.s_Constructing;
			Component.s_Constructing = go;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
				throw;
			}
			finally
			{
				Component.s_Constructing = previous;
			}
			c.m_GameObject = go;
			if (go.m_Placeholder || go.m_Asset || s_BuildingScene && (object)go == s_SceneRoot)
				BlankFields.Fill(c);
			go.m_Components.Add(c);
			if (c is MonoBehaviour && !go.m_Asset)
				s_Behaviours.Add((MonoBehaviour)c);
			return c;
		}

		// The component's object is active in the scene: Awake once, then OnEnable if enabled, Start queued.
		internal static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				if ((object)mb != null)
					Messages.Send(mb, "Awake", null);
			}
			Behaviour b = c as Behaviour;
			if ((object)b != null && b.m_EnabledRaw && c.IsAlive && c.gameObject.activeInHierarchy)
				Enable(b);
		}

		static void Enable(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null)
				return;
			Messages.Send(mb, "OnEnable", null);
			if (!mb.m_Started && !mb.m_StartQueued && mb.IsAlive)
			{
				mb.m_StartQueued = true;
				s_PendingStart.Add(mb);
			}
		}

		static void Disable(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb != null)
				Messages.Send(mb, "OnDisable", null);
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b.gameObject.m_Asset)
				return;
			if (enabled)
				Enable(b);
			else
				Disable(b);
		}

		// The object went active or inactive in the hierarchy: so did every descendant that is active itself.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.m_Asset)
				return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!c.IsAlive)
					continue;
				if (active)
				{
					if (!go.activeInHierarchy)
						return;
					Awaken(c);
				}
				else
				{
					if (c is Behaviour && ((Behaviour)c).m_EnabledRaw && c.m_Awoken)
						Disable((Behaviour)c);
					if (c is MonoBehaviour)
						StopCoroutines((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.gameObject.activeSelf && child.IsAlive)
					ActivationChanged(child.gameObject, active);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in s_PendingDestroy.ToArray())
				if (entry.Value <= Time.time)
				{
					s_PendingDestroy.Remove(entry);
					DestroyNow(entry.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj.IsAlive)
				return;
			if (obj is GameObject)
				DestroyGameObject((GameObject)obj);
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component)
				DestroyComponent((Component)obj);
			else
				obj.m_Destroyed = true;
		}

		// OnDisable on the active enabled scripts, OnDestroy on those that woke, then the whole hierarchy is gone.
		static void DestroyGameObject(GameObject go)
		{
			if (go.m_BeingDestroyed)
				return;
			List<GameObject> nodes = new List<GameObject>();
			Collect(go, nodes);
			foreach (GameObject node in nodes)
				node.m_BeingDestroyed = true;
			if (!go.m_Asset)
			{
				foreach (GameObject node in nodes)
					if (node.activeInHierarchy)
						foreach (Component c in node.m_Components.ToArray())
							if (c is Behaviour && ((Behaviour)c).m_EnabledRaw && c.m_Awoken && !c.m_Destroyed)
								Disable((Behaviour)c);
				foreach (GameObject node in nodes)
					foreach (Component c in node.m_Components.ToArray())
						if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed)
							Messages.Send((MonoBehaviour)c, "OnDestroy", null);
			}
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null)
				parent.m_Children.Remove(go.m_Transform);
			foreach (GameObject node in nodes)
			{
				node.m_Destroyed = true;
				s_Objects.Remove(node);
				foreach (Component c in node.m_Components)
					Forget(c);
			}
		}

		static void Collect(GameObject go, List<GameObject> nodes)
		{
			nodes.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				Collect(child.gameObject, nodes);
		}

		static void DestroyComponent(Component c)
		{
			GameObject go = c.gameObject;
			if (!go.m_Asset && c is MonoBehaviour && c.m_Awoken)
			{
				if (((Behaviour)c).m_EnabledRaw && go.activeInHierarchy)
					Disable((Behaviour)c);
				Messages.Send((MonoBehaviour)c, "OnDestroy", null);
			}
			go.m_Components.Remove(c);
			Forget(c);
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null)
				return;
			s_Behaviours.Remove(mb);
			StopCoroutines(mb);
		}
	}
}

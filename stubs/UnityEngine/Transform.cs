// Stand-in for Unity's engine: Transform, the hierarchy of the scene graph (parent, children, paths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent == (object)m_Parent)
				return;
			for (Transform t = newParent; (object)t != null; t = t.m_Parent)
				if ((object)t == this)
				{
					Debug.LogError("Cannot make '" + name + "' a child of itself or of one of its children.");
					return;
				}
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			if ((object)m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if ((object)newParent != null)
				newParent.m_Children.Add(this);
			if (wasActive != go.activeInHierarchy)
				PlayerLoop.ActivationChanged(go, !wasActive);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new System.ArgumentOutOfRangeException("index", "Transform child out of bounds");
			return m_Children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		// The descendant at the path ("Anchor/MainPanel/Process"). Under a placeholder or the scene's root
		// object, the missing parts are made as blank placeholder children.
		public Transform Find(string name)
		{
			return FindPath(name, true);
		}

		public Transform FindChild(string name)
		{
			return FindPath(name, true);
		}

		internal Transform FindPath(string path, bool makeMissing)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in t.m_Children)
					if (child.IsAlive && child.name == part)
					{
						next = child;
						break;
					}
				if ((object)next == null)
				{
					GameObject holder = t.gameObject;
					if (!makeMissing || !(holder.m_Placeholder || (object)holder == PlayerLoop.s_SceneRoot) || holder.m_Destroyed)
						return null;
					GameObject blank = new GameObject(part, holder.m_Asset, true);
					blank.transform.SetParent(t, false);
					next = blank.transform;
				}
				t = next;
			}
			return t;
		}
	}
}

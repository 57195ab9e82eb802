// Stand-in for Unity's engine: trigger colliders. Each fixed step, a character (CharacterController) or a body
// (a collider on an object with a Rigidbody) whose box comes to overlap an enabled trigger collider's box sends
// OnTriggerEnter to the scripts of both objects, each with the other's collider, as Unity does; it sends it again
// only after the two have been apart.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class PlayerLoop
	{
		static readonly HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

		static void RunTriggers()
		{
			List<Collider> triggers = new List<Collider>();
			List<Collider> movers = new List<Collider>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.IsAlive || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if ((object)col == null || !col.IsAlive || !col.enabled)
						continue;
					if (col.isTrigger)
						triggers.Add(col);
					else if (col is CharacterController || go.GetExisting(typeof(Rigidbody)) != null)
						movers.Add(col);
				}
			}

			HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider trigger in triggers)
			{
				Bounds tb = trigger.WorldBounds();
				foreach (Collider mover in movers)
				{
					if (mover.gameObject == trigger.gameObject || !Overlap(tb, mover.WorldBounds()))
						continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(trigger, mover);
					touching.Add(pair);
					if (s_Touching.Contains(pair))
						continue;
					Messages.SendToEnabled(trigger.gameObject, "OnTriggerEnter", mover);
					if (mover.IsAlive && trigger.IsAlive)
						Messages.SendToEnabled(mover.gameObject, "OnTriggerEnter", trigger);
				}
			}
			s_Touching.Clear();
			s_Touching.UnionWith(touching);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}
	}
}

// Stand-in for the A* Pathfinding Project: the nodes of an open, flat field, and the search data over them.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void NodeDelegate(Node node);

	// A place on the field. Its neighbours are the places around it, one node size apart; a search from it
	// goes straight to the path's end node when the path can traverse it.
	public class Node
	{
		public Vector3 position;
		public bool walkable = true;
		public int tags;

		internal int gx, gz;

		public virtual void GetConnections(NodeDelegate del)
		{
			AstarPath field = AstarPath.active;
			for (int dx = -1; dx <= 1; dx++)
				for (int dz = -1; dz <= 1; dz++)
					if (dx != 0 || dz != 0)
						del(field.GetNode(gx + dx, gz + dz, position.y));
		}

		// Opens the path's end node from this one: the field has no obstacles, so the way is straight.
		public virtual void Open(NodeRunData runData, NodeRun parent, Vector3 targetPosition, Path path)
		{
			ABPath ab = path as ABPath;
			if (ab == null || ab.endNode == null || ab.endNode == this || !path.CanTraverse(ab.endNode))
				return;
			NodeRun run = runData.GetRun(ab.endNode);
			float g = parent.g + Vector3.Distance(position, ab.endNode.position);
			if (run.pathID == runData.pathID && run.g <= g)
				return;
			run.pathID = runData.pathID;
			run.parent = parent;
			run.g = g;
			run.h = Vector3.Distance(ab.endNode.position, targetPosition);
			runData.open.Add(run);
		}
	}

	// A node's state in one search.
	public class NodeRun
	{
		public Node node;
		public NodeRun parent;
		public float g;     // cost from the start
		public float h;     // estimate to the end
		public int pathID;

		public float f { get { return g + h; } }
	}

	public class NodeRunData
	{
		public BinaryHeapM open = new BinaryHeapM();
		public int pathID;

		readonly Dictionary<Node, NodeRun> runs = new Dictionary<Node, NodeRun>();

		public NodeRun GetRun(Node node)
		{
			NodeRun run;
			if (!runs.TryGetValue(node, out run))
			{
				run = new NodeRun { node = node };
				runs[node] = run;
			}
			return run;
		}

		internal void Begin(int id)
		{
			pathID = id;
			open.Clear();
		}
	}

	// The open list, lowest f first. Its count starts at 1, as A*'s heap counts from slot 1.
	public class BinaryHeapM
	{
		readonly List<NodeRun> items = new List<NodeRun>();

		public int numberOfItems { get { return items.Count + 1; } }

		public void Add(NodeRun run)
		{
			items.Remove(run);
			int i = 0;
			while (i < items.Count && items[i].f <= run.f)
				i++;
			items.Insert(i, run);
		}

		public NodeRun Remove()
		{
			if (items.Count == 0)
				return null;
			NodeRun first = items[0];
			items.RemoveAt(0);
			return first;
		}

		public void Clear() { items.Clear(); }
	}

	public struct NNInfo
	{
		public Node node;

		public NNInfo(Node node)
		{
			this.node = node;
		}
	}
}

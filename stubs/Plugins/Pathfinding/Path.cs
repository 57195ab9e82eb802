// Stand-in for the A* Pathfinding Project: paths, the A-to-B path and the path pool. A search runs over the
// open field of AstarPath, where the way from a node to the end node is straight.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public enum PathCompleteState
	{
		NotCalculated = 0,
		Error = 1,
		Complete = 2,
		Partial = 3,
	}

	public abstract class Path
	{
		// Called when the path has been calculated (the Seeker puts its own here).
		public OnPathDelegate callback;

		public List<Node> path = new List<Node>();
		public List<Vector3> vectorPath = new List<Vector3>();

		// Bit i set: nodes tagged i may be traversed.
		public int enabledTags = -1;
		public int searchedNodes;
		public string errorLog = "";

		public NodeRunData runData;
		// Where the search heads for.
		protected Vector3 hTarget;

		public PathCompleteState CompleteState { get; protected set; }

		public bool error { get { return CompleteState == PathCompleteState.Error; } }

		public bool IsDone() { return CompleteState != PathCompleteState.NotCalculated; }

		public virtual bool CanTraverse(Node node)
		{
			return node.walkable && (enabledTags >> node.tags & 1) != 0;
		}

		public void Error()
		{
			CompleteState = PathCompleteState.Error;
		}

		// Notes what went wrong or why the search stopped early; the path is read as the state says.
		public void LogError(string msg)
		{
			errorLog += msg;
		}

		// The state of a path just taken from the pool.
		public virtual void Reset()
		{
			callback = null;
			path.Clear();
			vectorPath.Clear();
			enabledTags = -1;
			searchedNodes = 0;
			errorLog = "";
			runData = null;
			hTarget = Vector3.zero;
			CompleteState = PathCompleteState.NotCalculated;
		}

		// Gives the path back to its pool once nobody uses it.
		protected virtual void Recycle()
		{
		}

		internal void Release()
		{
			Recycle();
		}

		// Finds the nodes the search starts and ends on; an error when there are none.
		public abstract void Prepare();

		// Opens the start node.
		public abstract void Initialize();

		// Searches until the path is done or the clock passes targetTick (DateTime ticks).
		public abstract void CalculateStep(long targetTick);

		// The nodes from the start to that one, and their positions.
		protected virtual void Trace(NodeRun from)
		{
			path.Clear();
			for (NodeRun run = from; run != null; run = run.parent)
				path.Add(run.node);
			path.Reverse();
			vectorPath.Clear();
			for (int i = 0; i < path.Count; i++)
				vectorPath.Add(path[i].position);
		}

		internal void ReturnPath()
		{
			if (callback != null)
				callback(this);
		}
	}

	// A path from one point to another.
	public class ABPath : Path
	{
		public Vector3 startPoint;
		public Vector3 endPoint;
		public Node startNode;
		public Node endNode;

		// When the end cannot be reached, the path to the node closest to it is given as Partial.
		public bool calculatePartial;

		protected NodeRun partialBestTarget;
		protected NodeRun currentR;

		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			ABPath p = PathPool<ABPath>.GetPath();
			p.callback = callback;
			p.UpdateStartEnd(start, end);
			return p;
		}

		protected void UpdateStartEnd(Vector3 start, Vector3 end)
		{
			startPoint = start;
			endPoint = end;
			hTarget = end;
		}

		public override void Reset()
		{
			base.Reset();
			startPoint = endPoint = Vector3.zero;
			startNode = endNode = null;
			calculatePartial = false;
			partialBestTarget = null;
			currentR = null;
		}

		protected override void Recycle()
		{
			PathPool<ABPath>.Recycle(this);
		}

		public override void Prepare()
		{
			startNode = AstarPath.active.GetNearest(startPoint).node;
			endNode = AstarPath.active.GetNearest(endPoint).node;
			if (startNode == null || endNode == null)
			{
				Error();
				LogError("Couldn't find a node close to the start or the end point");
				return;
			}
			if (!startNode.walkable || !endNode.walkable)
			{
				Error();
				LogError("The start or the end node is not walkable");
			}
		}

		public override void Initialize()
		{
			NodeRun start = runData.GetRun(startNode);
			start.pathID = runData.pathID;
			start.parent = null;
			start.g = 0f;
			start.h = Vector3.Distance(startNode.position, hTarget);
			partialBestTarget = start;
			currentR = start;

			if (startNode == endNode)
			{
				CompleteState = PathCompleteState.Complete;
				Trace(start);
				return;
			}

			startNode.Open(runData, start, hTarget, this);
			searchedNodes++;

			if (runData.open.numberOfItems <= 1)
			{
				if (calculatePartial)
				{
					CompleteState = PathCompleteState.Partial;
					Trace(partialBestTarget);
				}
				else
				{
					Error();
					LogError("No open points, the start node didn't open any nodes");
				}
				return;
			}

			currentR = runData.open.Remove();
		}

		public override void CalculateStep(long targetTick)
		{
			int counter = 0;
			while (CompleteState == PathCompleteState.NotCalculated)
			{
				searchedNodes++;

				if (currentR.node == endNode)
				{
					CompleteState = PathCompleteState.Complete;
					break;
				}

				if (currentR.h < partialBestTarget.h)
					partialBestTarget = currentR;

				currentR.node.Open(runData, currentR, hTarget, this);

				if (runData.open.numberOfItems <= 1)
				{
					Error();
					LogError("No open points, whole area searched");
					return;
				}

				currentR = runData.open.Remove();

				if (counter++ > 500)
				{
					if (System.DateTime.UtcNow.Ticks >= targetTick)
						return;
					counter = 0;
				}
			}

			if (CompleteState == PathCompleteState.Complete)
			{
				Trace(currentR);
			}
			else if (calculatePartial && partialBestTarget != null)
			{
				CompleteState = PathCompleteState.Partial;
				Trace(partialBestTarget);
			}
		}
	}

	// Paths to reuse, so that searching makes no garbage.
	public static class PathPool<T> where T : Path, new()
	{
		static readonly Stack<T> pool = new Stack<T>();

		public static T GetPath()
		{
			T p;
			lock (pool)
				p = pool.Count > 0 ? pool.Pop() : new T();
			p.Reset();
			return p;
		}

		public static void Recycle(T p)
		{
			lock (pool)
				if (!pool.Contains(p))
					pool.Push(p);
		}
	}
}

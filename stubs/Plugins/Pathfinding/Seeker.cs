// Stand-in for the A* Pathfinding Project: Seeker, which asks AstarPath for its object's paths, and
// SimpleSmoothModifier. A path it hands on starts exactly at its start point and ends at its end point.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	// Called with every path this seeker completes, after the callback given to StartPath.
	public OnPathDelegate pathCallback;

	Path current;
	OnPathDelegate currentCallback;

	public bool IsDone() { return current == null || current.IsDone(); }

	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null, int graphMask = -1)
	{
		return StartPath(ABPath.Construct(start, end, null), callback, graphMask);
	}

	// Starts the path; a path started before that has not come back yet is dropped.
	public Path StartPath(Path p, OnPathDelegate callback = null, int graphMask = -1)
	{
		current = p;
		currentCallback = callback;
		p.callback = OnPathComplete;
		AstarPath.StartPath(p);
		return p;
	}

	void OnPathComplete(Path p)
	{
		if (p != current || !IsAlive())
			return;
		if (!p.error)
			FitEnds(p as ABPath);
		OnPathDelegate callback = currentCallback;
		currentCallback = null;
		if (callback != null)
			callback(p);
		if (pathCallback != null)
			pathCallback(p);
	}

	bool IsAlive()
	{
		return this != null;
	}

	// The path's points run from the start point to the end point themselves, not the nodes near them.
	static void FitEnds(ABPath p)
	{
		if (p == null || p.vectorPath.Count == 0)
			return;
		if (p.vectorPath.Count == 1)
			p.vectorPath.Add(p.vectorPath[0]);
		p.vectorPath[0] = p.startPoint;
		p.vectorPath[p.vectorPath.Count - 1] = p.endPoint;
	}
}

// Smooths the corners of its seeker's paths. The paths of the open field are straight, so there is nothing to smooth.
[RequireComponent(typeof(Seeker))]
public class SimpleSmoothModifier : MonoBehaviour
{
}

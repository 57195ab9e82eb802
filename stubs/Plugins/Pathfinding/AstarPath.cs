// Stand-in for the A* Pathfinding Project: AstarPath, the scene's pathfinder. Its graph is an open, flat
// field of nodes one nodeSize apart with no obstacles; it calculates the paths started in a frame and
// hands them to their callbacks in its next Update, as the real one returns paths after they are asked for.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	static AstarPath s_Active;

	// The scene's pathfinder; a scene that holds none gets one, as every battle scene has its A* object.
	public static AstarPath active
	{
		get
		{
			if (s_Active == null)
				new GameObject("A*").AddComponent<AstarPath>();
			return s_Active;
		}
	}

	public float nodeSize = 1f;

	readonly Dictionary<long, Node> nodes = new Dictionary<long, Node>();
	readonly List<Path> queue = new List<Path>();
	readonly NodeRunData runData = new NodeRunData();
	int lastPathID;

	void Awake()
	{
		s_Active = this;
	}

	void OnDestroy()
	{
		if (s_Active == (object)this)
			s_Active = null;
	}

	// Builds the graph anew.
	public void Scan()
	{
		nodes.Clear();
	}

	public NNInfo GetNearest(Vector3 position)
	{
		return new NNInfo(GetNode(Mathf.RoundToInt(position.x / nodeSize), Mathf.RoundToInt(position.z / nodeSize), position.y));
	}

	// The node at grid cell (x, z); one made now takes the height it is asked at.
	internal Node GetNode(int x, int z, float y)
	{
		long key = ((long)x << 32) ^ (uint)z;
		Node node;
		if (!nodes.TryGetValue(key, out node))
		{
			node = new Node { position = new Vector3(x * nodeSize, y, z * nodeSize), gx = x, gz = z };
			nodes[key] = node;
		}
		return node;
	}

	// Queues the path; it is calculated and returned in the next Update.
	public static void StartPath(Path p)
	{
		active.queue.Add(p);
	}

	void Update()
	{
		if (queue.Count == 0)
			return;
		Path[] paths = queue.ToArray();
		queue.Clear();
		foreach (Path p in paths)
		{
			Calculate(p);
			p.ReturnPath();
		}
	}

	void Calculate(Path p)
	{
		runData.Begin(++lastPathID);
		p.runData = runData;
		p.Prepare();
		if (p.CompleteState == PathCompleteState.NotCalculated)
		{
			p.Initialize();
			while (p.CompleteState == PathCompleteState.NotCalculated)
				p.CalculateStep(long.MaxValue);
		}
	}
}

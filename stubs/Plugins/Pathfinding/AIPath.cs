// Stand-in for the A* Pathfinding Project: AIPath, which walks its object along the path its Seeker
// returns, and NavmeshController. The walking is done here, plainly: towards the path's next point at
// `speed`, turning at `turningSpeed`, until the last point is within endReachedDistance.
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof(Seeker))]
public class AIPath : MonoBehaviour
{
	// Searched for every repathRate seconds while canSearch.
	public Transform target;
	public float repathRate = 0.5f;
	public bool canSearch = true;
	// Walks along the path while set.
	public bool canMove = true;

	public float speed = 3f;
	public float turningSpeed = 5f;
	// Closer than this to the end the speed goes down.
	public float slowdownDistance = 0.6f;
	// A point closer than this is passed for the next one.
	public float pickNextWaypointDist = 2f;
	// Closer than this to the end the target is reached.
	public float endReachedDistance = 0.2f;

	protected Seeker seeker;
	protected Transform tr;
	protected CharacterController controller;
	protected NavmeshController navController;
	protected Rigidbody rigid;

	protected Path path;
	protected int currentWaypointIndex;
	protected bool targetReached;
	// Where the object heads for, from its feet, on the ground plane.
	protected Vector3 targetDirection;
	protected bool startHasRun;

	protected virtual void Awake()
	{
		seeker = GetComponent<Seeker>();
		tr = transform;
		seeker.pathCallback += OnPathComplete;
		controller = GetComponent<CharacterController>();
		navController = GetComponent<NavmeshController>();
		rigid = GetComponent<Rigidbody>();
	}

	protected virtual void Start()
	{
		startHasRun = true;
		OnEnable();
	}

	protected virtual void OnEnable()
	{
		if (startHasRun)
			StartCoroutine(RepeatSearchPath());
	}

	IEnumerator RepeatSearchPath()
	{
		while (true)
		{
			if (canSearch && target != null && seeker.IsDone())
				SearchPath();
			yield return new WaitForSeconds(repathRate);
		}
	}

	public virtual void SearchPath()
	{
		seeker.StartPath(GetFeetPosition(), target.position);
	}

	public virtual void OnTargetReached()
	{
	}

	// The seeker's new path replaces the one being walked.
	public virtual void OnPathComplete(Path p)
	{
		if (p.error)
		{
			p.Release();
			return;
		}
		if (path != null && path != p)
			path.Release();
		path = p;
		currentWaypointIndex = 0;
		targetReached = false;
	}

	public virtual Vector3 GetFeetPosition()
	{
		if (controller != null)
			return tr.position - Vector3.up * controller.height * 0.5f;
		return tr.position;
	}

	protected virtual void Update()
	{
		if (!canMove)
			return;
		Vector3 velocity = CalculateVelocity(GetFeetPosition());
		RotateTowards(targetDirection);
		if (navController != null)
			navController.SimpleMove(GetFeetPosition(), velocity);
		else if (controller != null)
			controller.SimpleMove(velocity);
		else
			tr.position = tr.position + velocity * Time.deltaTime;
	}

	// The velocity that takes the object from currentPosition towards the path's next point; zero once the
	// last point is reached (OnTargetReached is called then) or when there is no path.
	protected Vector3 CalculateVelocity(Vector3 currentPosition)
	{
		if (path == null || path.vectorPath == null || path.vectorPath.Count == 0)
			return Vector3.zero;

		List<Vector3> points = path.vectorPath;
		if (currentWaypointIndex >= points.Count)
			currentWaypointIndex = points.Count - 1;
		while (currentWaypointIndex < points.Count - 1 && GroundDistance(points[currentWaypointIndex], currentPosition) < pickNextWaypointDist)
			currentWaypointIndex++;

		Vector3 dir = points[currentWaypointIndex] - currentPosition;
		dir.y = 0f;
		float distance = dir.magnitude;
		targetDirection = dir;

		if (currentWaypointIndex == points.Count - 1 && distance <= endReachedDistance)
		{
			if (!targetReached)
			{
				targetReached = true;
				OnTargetReached();
			}
			return Vector3.zero;
		}

		float sp = speed;
		if (currentWaypointIndex == points.Count - 1 && slowdownDistance > 0f)
			sp *= Mathf.Clamp01(distance / slowdownDistance);
		// No step goes past the point.
		if (Time.deltaTime > 0f)
			sp = Mathf.Min(sp, distance / Time.deltaTime);
		return dir / distance * sp;
	}

	// Turns the object about its up axis towards dir, turningSpeed a second.
	protected virtual void RotateTowards(Vector3 dir)
	{
		dir.y = 0f;
		if (dir == Vector3.zero)
			return;
		Quaternion rot = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(dir), turningSpeed * Time.deltaTime);
		tr.rotation = Quaternion.Euler(0f, rot.eulerAngles.y, 0f);
	}

	static float GroundDistance(Vector3 a, Vector3 b)
	{
		a.y = b.y = 0f;
		return Vector3.Distance(a, b);
	}
}

// Moves its object over the navmesh at a velocity.
public class NavmeshController : MonoBehaviour
{
	public void SimpleMove(Vector3 currentPosition, Vector3 velocity)
	{
		velocity.y = 0f;
		transform.position = transform.position + velocity * Time.deltaTime;
	}
}

/*
 * Moves an object around a rectangle of width by height that starts at its initial local position,
 * one side at a time, interpolating linearly along each side. OnEnable resets the position and the
 * state to StartState, and starts UpdatePos only when RenderObject is set. With bRight the sides
 * run Down, Left, Up, Right; otherwise they run Down, Right, Up, Left. Each time the cycle returns
 * to StartState, RenderObject is hidden for fWaitTIme seconds if that wait is positive.
 */
using UnityEngine;
using System.Collections;

public class SquareMoveObject : MonoBehaviour
{
	public enum EState : int
	{
		None = 0,
		Down,
		Right,
		Up,
		Left,
		Max,
	}
	public GameObject RenderObject;
	public EState StartState;
	EState state;
	public float width;
	public float height;
	public float fMaxTime;
	public float fWaitTIme;
	public bool bRight = true;

	private Vector3 DefaultPos;
	void Awake()
	{
		DefaultPos = transform.localPosition;
	}

	void OnEnable()
	{
		state = StartState;
		transform.localPosition = DefaultPos;
		if (RenderObject != null)
		{
			RenderObject.SetActive(true);
			StartCoroutine(UpdatePos());
		}
	}

	IEnumerator UpdatePos()
	{
		bool bChangeState = false;
		float StartTime = Time.time;
		Vector3 vStartPos = DefaultPos;
		Vector3 vDestPos = GetDestPos(state, DefaultPos);
		// Index 0 is the horizontal time, fMaxTime scaled by width/height, and index 1 is fMaxTime
		// for vertical sides. Width 200, height 100 and fMaxTime 1 give 2 s across and 1 s down.
		// bool.GetHashCode returns 1 for true and 0 for false, which selects the index.
		float[] fMaxTimes = new float[] { width / height * fMaxTime, fMaxTime };
		bool bMaxTimeIndex = GetStartMaxTimeIndex(state);
		while (true)
		{
			if (bChangeState)
			{
				if (bRight)
				{
					--state;
					if (state == EState.None)
					{
						state = EState.Left;
					}
				}
				else
				{
					++state;
					if (state == EState.Max)
					{
						state = EState.Down;
					}
				}
				// A zero wait still yields once but does not hide RenderObject.
				if (state == StartState)
				{
					if (fWaitTIme > 0)
					{
						RenderObject.SetActive(false);
					}
					yield return new WaitForSeconds(fWaitTIme);
					if (!RenderObject.activeSelf)
					{
						RenderObject.SetActive(true);
					}
				}
				StartTime = Time.time;
				vStartPos = transform.localPosition;
				vDestPos = GetDestPos(state, vStartPos);
				bChangeState = false;
				// Sides alternate between horizontal and vertical, so flipping the index keeps the
				// duration matched to the new side.
				bMaxTimeIndex = !bMaxTimeIndex;
			}
			float t = Time.time - StartTime;
			// Once the side's time is up the object snaps to the destination. Vector3.Lerp clamps
			// t to 1, so the Lerp below keeps it there.
			if (t >= fMaxTimes[bMaxTimeIndex.GetHashCode()])
			{
				transform.localPosition = vDestPos;
				bChangeState = true;
			}

			transform.localPosition = Vector3.Lerp(vStartPos, vDestPos, t / fMaxTimes[bMaxTimeIndex.GetHashCode()]);
			yield return new WaitForSeconds(0.02f);
		}
	}

	bool GetStartMaxTimeIndex(EState state)
	{
		switch (state)
		{
			case EState.Down:
				return true;
			case EState.Right:
				return false;
			case EState.Up:
				return true;
			case EState.Left:
				return false;
		}
		return false;
	}

	Vector3 GetDestPos(EState state, Vector3 vPos)
	{
		// z is always set to 0. None and Max return the origin.
		switch (state)
		{
			case EState.Down:
				return new Vector3(vPos.x, vPos.y - height, 0);
			case EState.Right:
				return new Vector3(vPos.x + width, vPos.y, 0);
			case EState.Up:
				return new Vector3(vPos.x, vPos.y + height, 0);
			case EState.Left:
				return new Vector3(vPos.x - width, vPos.y, 0);
		}
		return Vector3.zero;
	}
}

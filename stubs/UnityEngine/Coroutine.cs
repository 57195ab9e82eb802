// Stand-in for Unity's engine: coroutines (Coroutine and the yield instructions) and how the frame loop runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine: a stack of routines (a yielded IEnumerator runs nested, on top)
	// and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;       // the yielded value
		internal int m_WaitFrame;     // the frame it was yielded in
		internal float m_WaitUntil;   // for WaitForSeconds: Time.time to resume at

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}
	}

	public static partial class PlayerLoop
	{
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.IsAlive || (object)owner.gameObject == null || owner.gameObject.m_Asset || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)owner)
					StopCoroutine(c);
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs on top of it until it ends, then the
		// routine below goes on at once. A yielded WWW is waited on: the routine goes on in a later frame, once
		// the request is done (however soon it is done).
		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.m_Done)
					return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
					{
						Finish(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator && !(y is WWW))
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				c.m_WaitFrame = Time.frameCount;
				if (y is WaitForSeconds)
					c.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		// Ends the coroutine; those waiting for it (yield return StartCoroutine(...)) go on at once.
		static void Finish(Coroutine c)
		{
			StopCoroutine(c);
			foreach (Coroutine waiter in s_Coroutines.ToArray())
				if (!waiter.m_Done && waiter.m_Wait == c)
				{
					waiter.m_Wait = null;
					Advance(waiter);
				}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (c.m_WaitFrame >= Time.frameCount)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= c.m_WaitUntil;
			if (w is WWW)
				return ((WWW)w).isDone;
			return true;
		}

		// After Update: every coroutine whose wait is over goes on.
		static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && Ready(c))
					Advance(c);
		}

		// At the end of the frame: the coroutines that yielded WaitForEndOfFrame go on.
		static void RunEndOfFrameCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && c.m_Wait is WaitForEndOfFrame)
					Advance(c);
		}
	}
}

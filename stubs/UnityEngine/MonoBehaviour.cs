// Stand-in for Unity's engine: MonoBehaviour, the base of the game's scripts: coroutines.
// Its messages (Awake, OnEnable, Start, Update, ...) are called by name by PlayerLoop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Runs the routine up to its first yield now, then once a frame as its yields ask.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new System.NullReferenceException("routine is null");
			return PlayerLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		// The coroutine method of that name (with one argument when value is given); StopCoroutine(name) stops it.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result = Messages.Call(this, methodName, value);
			IEnumerator routine = result as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine, methodName);
		}

		// Stops the coroutines of this script started by that method name.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in PlayerLoop.s_Coroutines.ToArray())
				if (c.m_Owner == (object)this && c.m_MethodName == methodName)
					PlayerLoop.StopCoroutine(c);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this);
		}
	}
}

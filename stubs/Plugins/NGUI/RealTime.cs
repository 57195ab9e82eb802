// Replacement for NGUI: RealTime, the time that runs on while the game is paused (Time.timeScale 0).
using UnityEngine;

public class RealTime : MonoBehaviour
{
	// Seconds since the start, not scaled.
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}
}

// Stand-in for Unity's engine: Time, advanced by the frame loop (PlayerLoop.Step).
namespace UnityEngine
{
	public sealed class Time
	{
		static float s_TimeScale = 1f;

		// Scaled seconds since the start, at the beginning of this frame.
		public static float time { get; private set; }

		// Scaled seconds of this frame; within FixedUpdate, the fixed step, as in Unity.
		public static float deltaTime
		{
			get { return inFixedTimeStep ? fixedDeltaTime : s_DeltaTime; }
			private set { s_DeltaTime = value; }
		}

		static float s_DeltaTime;

		internal static bool inFixedTimeStep { get; set; }

		// Seconds since the start, not scaled.
		public static float realtimeSinceStartup { get; private set; }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static int frameCount { get; private set; }

		internal static void Advance(float unscaled)
		{
			frameCount++;
			deltaTime = unscaled * s_TimeScale;
			time += deltaTime;
			realtimeSinceStartup += unscaled;
		}

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}

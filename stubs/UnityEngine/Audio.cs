// Stand-in for Unity's engine: AudioClip and AudioSource; a source keeps its clip, volume, loop and mute, and plays nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Seconds; a placeholder clip has no samples.
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }

		// From Play until Stop, or until a clip that does not loop has run its length.
		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || Time.time < m_StartTime + clip.length); }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}

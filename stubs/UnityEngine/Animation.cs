// Stand-in for Unity's engine: Animation, AnimationState and AnimationClip; they keep their clips and values, and nothing plays.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip m_Clip;

		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		// The default clip; setting it adds its state.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null) states.Add(new AnimationState(value, value.name));
			}
		}

		// Nothing is played, so no animation is ever running.
		public bool isPlaying { get { return false; } }

		// The state of the clip of that name, or null when there is none.
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name) return s;
				return null;
			}
		}

		public int GetClipCount() { return states.Count; }

		public bool IsPlaying(string name) { return false; }

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states)
			{
				s.enabled = s == state;
				s.weight = s == state ? 1f : 0f;
			}
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			AnimationState state = this[animation];
			if (state != null && queue == QueueMode.PlayNow) Play(animation);
			return state;
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null) return;
			state.enabled = true;
			state.weight = targetWeight;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
				s.enabled = false;
		}

		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			speed = 1f;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; }
		public float length { get { return clip.length; } }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2,
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}
}

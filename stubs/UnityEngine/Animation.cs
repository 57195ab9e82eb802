// Stand-in for Unity's engine: Animation, AnimationState, AnimationClip and AnimationEvent. Nothing is drawn, but
// the clips play in time: a playing state's time runs with the frame loop, a clip that does not loop stops at its
// end, and the clip's events are sent to the animated object's scripts when their time is reached, as the
// game's scripts wait for both (isPlaying, AnimationNotify's AttackEvent and SkillEvent).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> s_All = new List<Animation>();

		readonly List<AnimationState> states = new List<AnimationState>();
		AnimationClip m_Clip;

		public Animation()
		{
			lock (s_All)
				s_All.Add(this);
		}

		// How clips end: Loop and PingPong go round, ClampForever holds the last frame, the others stop.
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

		// A state is playing.
		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.enabled) return true;
				return false;
			}
		}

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

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState old = this[newName];
			if (old != null) states.Remove(old);
			states.Add(new AnimationState(clip, newName));
		}

		public int GetClipCount() { return states.Count; }

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		// Plays the clip alone; a clip that is already playing goes on from where it is.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states)
			{
				if (s == state)
				{
					if (!s.enabled) s.time = 0f;
					s.enabled = true;
					s.weight = 1f;
				}
				else
				{
					s.enabled = false;
					s.weight = 0f;
					s.time = 0f;
				}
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

		// Plays the clip along with the others at that weight.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null) return;
			if (!state.enabled) state.time = 0f;
			state.enabled = true;
			state.weight = targetWeight;
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

		// The frame loop's step for every animation on an active scene object.
		internal static void AdvanceAll(float deltaTime)
		{
			Animation[] all;
			lock (s_All)
			{
				s_All.RemoveAll(a => !a.IsAlive);
				all = s_All.ToArray();
			}
			foreach (Animation a in all)
				if (a.IsAlive && a.enabled && !a.gameObject.m_Asset && a.gameObject.activeInHierarchy)
					a.Advance(deltaTime);
		}

		void Advance(float deltaTime)
		{
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.enabled || s.clip == null)
					continue;
				float length = s.clip.length;
				float from = s.time;
				float to = from + deltaTime * s.speed;
				WrapMode wrap = s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode;
				if ((wrap == WrapMode.Loop || wrap == WrapMode.PingPong) && length > 0f)
				{
					while (to >= length && s.enabled)
					{
						SendEvents(s.clip, from, length, from == 0f);
						from = 0f;
						to -= length;
					}
					SendEvents(s.clip, from, to, from == 0f);
					s.time = to;
				}
				else if (to >= length)
				{
					SendEvents(s.clip, from, length, from == 0f);
					if (wrap == WrapMode.ClampForever)
						s.time = length;
					else
					{
						s.enabled = false;
						s.time = 0f;
					}
				}
				else
				{
					SendEvents(s.clip, from, to, from == 0f);
					s.time = to;
				}
			}
		}

		// The clip's events whose time is within (from, to], or [from, to] from the clip's start.
		void SendEvents(AnimationClip clip, float from, float to, bool fromStart)
		{
			foreach (AnimationEvent e in clip.events)
			{
				if ((e.time > from || (fromStart && e.time == from)) && e.time <= to && !string.IsNullOrEmpty(e.functionName))
				{
					if (!IsAlive || !gameObject.activeInHierarchy)
						return;
					Messages.SendToEnabled(gameObject, e.functionName, null);
				}
			}
		}
	}

	[Serializable]
	public sealed class AnimationState
	{
		AnimationState() { }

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
		// Seconds into the clip.
		public float time { get; set; }
		public float length { get { return clip.length; } }
	}

	public sealed class AnimationClip : Object
	{
		AnimationEvent[] m_Events = new AnimationEvent[0];

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		// The functions called on the animated object's scripts at their times, in time order.
		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])m_Events.Clone(); }
			set
			{
				List<AnimationEvent> list = new List<AnimationEvent>(value ?? new AnimationEvent[0]);
				list.Sort((a, b) => a.time.CompareTo(b.time));
				m_Events = list.ToArray();
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			List<AnimationEvent> list = new List<AnimationEvent>(m_Events);
			list.Add(evt);
			events = list.ToArray();
		}
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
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

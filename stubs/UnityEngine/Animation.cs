// Stands in for the Unity engine: legacy animation (clips with a length and events, states whose time advances).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationEvent
	{
		public float time, floatParameter;
		public string functionName, stringParameter;
		public int intParameter;
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent evt) { events.Add(evt); events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	[Serializable]
	public sealed class AnimationState
	{
		internal bool playing;
		internal float pingPongDir = 1f;
		public AnimationClip clip;
		public string name;
		public float time, speed = 1f, weight;
		public WrapMode wrapMode;
		public bool enabled { get { return playing; } set { playing = value; } }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
	}

	public sealed class Animation : Behaviour, ITicking
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
			if (this.clip == null)
				this.clip = clip;
		}

		public bool isPlaying { get { return states.Exists(s => s.playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }

		/// <summary>The default clip.</summary>
		public bool Play()
		{
			if (clip == null)
				return false;
			if (!states.Exists(s => s.clip == clip))
				AddClip(clip, clip.name);
			return Play(states.Find(s => s.clip == clip).name);
		}
		/// <summary>Stops the others; a state that is not playing starts from its beginning.</summary>
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in states)
				if (s != st)
				{
					s.playing = false;
					s.time = 0;
					s.weight = 0;
				}
			if (!st.playing)
			{
				st.time = st.speed < 0 ? st.length : 0f;
				st.pingPongDir = 1f;
			}
			st.playing = true;
			st.weight = 1f;
			return true;
		}
		public void Stop()
		{
			foreach (AnimationState s in states)
				StopState(s);
		}
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) StopState(s); }
		static void StopState(AnimationState s) { s.playing = false; s.time = 0; s.weight = 0; }
		/// <summary>Poses the object at the states' current times (nothing to pose here).</summary>
		public void Sample() { }

		internal override void EngineEnable()
		{
			if (playAutomatically && clip != null && !isPlaying)
				Play();
		}

		void ITicking.Tick(float dt)
		{
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.playing || s.clip == null)
					continue;
				float len = s.length, from = s.time;
				WrapMode mode = s.wrapMode == WrapMode.Default ? (wrapMode == WrapMode.Default ? s.clip.wrapMode : wrapMode) : s.wrapMode;
				float to = from + dt * s.speed * (mode == WrapMode.PingPong ? s.pingPongDir : 1f);
				FireEvents(s, from, to, len, mode);
				if (len <= 0f)
				{
					if (mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
						s.playing = false;
					continue;
				}
				if (mode == WrapMode.Loop)
					s.time = to;
				else if (mode == WrapMode.PingPong)
				{
					if (to > len || to < 0)
					{
						s.pingPongDir = -s.pingPongDir;
						to = to > len ? 2 * len - to : -to;
					}
					s.time = to;
				}
				else if (to >= len || to < 0)
				{
					s.time = Mathf.Clamp(to, 0, len);
					if (mode != WrapMode.ClampForever)
						s.playing = false;
				}
				else
					s.time = to;
			}
		}

		/// <summary>Sends the events whose time the advance from..to passed (loops wrap).</summary>
		void FireEvents(AnimationState s, float from, float to, float len, WrapMode mode)
		{
			if (s.clip.events.Count == 0 || to == from)
				return;
			foreach (AnimationEvent e in s.clip.events.ToArray())
			{
				bool hit;
				if (mode == WrapMode.Loop && len > 0)
				{
					float a = Mathf.Repeat(from, len), span = Math.Abs(to - from);
					hit = span >= len || (to > from ? (e.time > a && e.time <= a + span) || e.time + len > a && e.time + len <= a + span : (e.time < a && e.time >= a - span) || e.time - len < a && e.time - len >= a - span);
				}
				else
					hit = to > from ? (e.time > from || from == 0f && e.time == 0f) && e.time <= to : e.time < from && e.time >= to;
				if (hit)
				{
					// intParameter is never read here. With no string, the float is sent, and Call
					// converts it for a method that takes an int. Unity instead passes whichever
					// parameter matches the receiving method's type, such as intParameter for an
					// int.
					if (!string.IsNullOrEmpty(e.stringParameter))
						gameObject.SendMessage(e.functionName, e.stringParameter);
					else
						gameObject.SendMessage(e.functionName, e.floatParameter);
				}
			}
		}
	}
}

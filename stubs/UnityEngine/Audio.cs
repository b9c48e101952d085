// Stands in for the Unity engine: audio without a device (clips with a length, sources that play for that long).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public enum AudioVelocityUpdateMode
	{
		Auto,
		Fixed,
		Dynamic
	}

	public sealed class AudioClip : Object
	{
		public int samples, channels = 1, frequency = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		/// <summary>A silent clip: its length is lengthSamples / frequency.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public sealed class AudioSource : Behaviour, ITicking
	{
		public AudioClip clip;
		public float pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public bool loop, mute, playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		public AudioVelocityUpdateMode velocityUpdateMode;
		float vol = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] float t;

		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public float time { get { return t; } set { t = value; } }
		/// <summary>From Play until the clip's length has passed (forever when looping); never without a clip.</summary>
		public bool isPlaying { get { return playing && clip != null; } }

		public void Play()
		{
			if (clip == null)
				return;
			playing = true;
			t = 0f;
		}
		public void Stop() { playing = false; t = 0f; }

		internal override void EngineEnable() { if (playOnAwake) Play(); }
		internal override void EngineDisable() { Stop(); }
		internal override void EngineDestroy() { Stop(); }

		void ITicking.Tick(float dt)
		{
			if (!playing || clip == null)
				return;
			t += dt * Math.Abs(pitch);
			if (t < clip.length)
				return;
			if (loop && clip.length > 0)
				t = Mathf.Repeat(t, clip.length);
			else
				Stop();
		}
	}
}

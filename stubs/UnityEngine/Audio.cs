// Stand-in for the Unity engine: audio (written for this project, not Unity's code). Nothing is
// heard; what was played and set is recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		[NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();

		public void Play() { played.Add(clip); }
		public void PlayOneShot(AudioClip oneShot) { played.Add(oneShot); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
}

// Stand-in for Unity's audio (Unity 4): data holders; nothing is heard. Clips are blank placeholders.
namespace UnityEngine
{
	public sealed partial class AudioClip : Object
	{
		public float length { get; private set; }

		// A silent clip of the given length.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	public sealed partial class AudioSource : Behaviour
	{
		bool playing;
		float startTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float panLevel { get; set; } = 1f;
		public int priority { get; set; } = 128;

		// Playing until the clip's length has passed (a looping source until Stop).
		public bool isPlaying
		{
			get { return playing && (loop || (clip != null && Time.time - startTime < clip.length)); }
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			playing = true;
			startTime = Time.time + delay;
		}

		public void Stop() { playing = false; }
	}

	public sealed partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed partial class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float highpassResonaceQ { get; set; } = 1f;
	}
}

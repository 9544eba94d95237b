// Stand-in for Unity's audio: clips with a length, sources that play and stop as called (a clip
// that doesn't loop ends after its length), the listener's volume. Nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float seconds;
		public float length { get { return seconds; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip, lastOneShot;
		public float volume = 1, pitch = 1;
		public bool loop, mute, playOnAwake = true;
		bool playing;
		float startedAt;

		internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }

		public bool isPlaying { get { return playing && (loop || clip != null && Time.time - startedAt < clip.length); } }
		public float time { get { return playing ? Time.time - startedAt : 0; } }
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { lastOneShot = oneShot; }
	}
}

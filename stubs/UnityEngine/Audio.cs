// Stand-in for UnityEngine's AudioClip and AudioSource: silent, time advances with the frame loop.
using System;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds; a WAV file's header gives it, other clips last 1 s.
		public float length = 1;
		/// <summary>
		/// Only a WAV header changes this, so other clips report 44100 whatever their file holds,
		/// unlike Unity, which reports the clip's real rate.
		/// </summary>
		public int frequency = 44100;
		public bool isReadyToPlay { get { return true; } }

		internal static AudioClip FromBytes(byte[] b) {
			var clip = new AudioClip();
			if (b.Length < 12 || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
				return clip;
			int align = 0, size;
			for (int p = 12; p + 8 <= b.Length && (size = BitConverter.ToInt32(b, p + 4)) >= 0; p += 8 + size) {
				string id = Encoding.ASCII.GetString(b, p, 4);
				if (id == "fmt " && p + 22 <= b.Length) {
					clip.frequency = BitConverter.ToInt32(b, p + 12);
					align = BitConverter.ToInt16(b, p + 20);
				} else if (id == "data" && align > 0 && clip.frequency > 0) {
					clip.length = (float)(size / align) / clip.frequency;
					break;
				}
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public float time;
		bool playing;

		public bool isPlaying { get { return playing; } }

		public int timeSamples {
			get { return clip == null ? 0 : (int)(time * clip.frequency); }
			set { time = clip == null ? 0 : (float)value / clip.frequency; }
		}

		// Plays from the current time (so it resumes after Pause); without a clip nothing plays.
		public void Play() {
			playing = clip != null;
		}

		public void Pause() {
			playing = false;
		}

		public void Stop() {
			playing = false;
			time = 0;
		}

		internal override void EngineFrame() {
			if (!playing)
				return;
			time += Time.deltaTime;
			if (time < clip.length)
				return;
			if (loop && clip.length > 0)
				time %= clip.length;
			else
				Stop();
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip == null ? 0 : clip.length);
		}
	}
}

// Stand-in for Unity's audio: AudioClip (length from a WAV or Ogg Vorbis header, silent samples),
// AudioSource (plays nothing, but is "playing" for the clip's length in simulated time) and a Microphone
// with one device that records silence.
using System;
using System.Runtime.CompilerServices;
using System.Text;

// SoundConverter's stand-in changes a clip's length in place.
[assembly: InternalsVisibleTo("Plugins")]

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; internal set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

		// The stand-in keeps no sound data: every clip reads as silence.
		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Clear(data, 0, data.Length);
			return true;
		}

		// Reads the format from the file's magic bytes: RIFF (WAV) or OggS (Ogg Vorbis); else an empty clip.
		internal static AudioClip FromBytes(string name, byte[] d)
		{
			string magic = d.Length >= 4 ? Encoding.ASCII.GetString(d, 0, 4) : "";
			if (magic == "RIFF") {
				int ch = 1, rate = 44100, bits = 16;
				for (int pos = 12; pos + 8 <= d.Length; ) {
					string id = Encoding.ASCII.GetString(d, pos, 4);
					int len = BitConverter.ToInt32(d, pos + 4);
					if (id == "fmt ") {
						ch = BitConverter.ToInt16(d, pos + 10);
						rate = BitConverter.ToInt32(d, pos + 12);
						bits = BitConverter.ToInt16(d, pos + 22);
					} else if (id == "data")
						return Create(name, Math.Min(len, d.Length - pos - 8) / Math.Max(1, ch * bits / 8), ch, rate, false);
					pos += 8 + len + (len & 1);
				}
			} else if (magic == "OggS" && d.Length > 28 + d[26] + 16) {
				// Identification header: packet type 1, "vorbis", version, channels, sample rate.
				int p = 27 + d[26];
				int ch = d[p + 11], rate = BitConverter.ToInt32(d, p + 12);
				// The last page's granule position is the total number of samples.
				for (int i = d.Length - 14; i >= 0; i--)
					if (d[i] == 'O' && d[i + 1] == 'g' && d[i + 2] == 'g' && d[i + 3] == 'S')
						return Create(name, (int)BitConverter.ToInt64(d, i + 6), ch, rate, false);
			}
			return Create(name, 0, 1, 44100, false);
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime, m_PausedAt = -1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		public bool isPlaying {
			get {
				if (!m_Playing || m_PausedAt >= 0f || !clip)
					return false;
				return loop || Time.unscaledTime - m_StartTime < clip.length / Math.Max(Math.Abs(pitch), 0.01f);
			}
		}

		public void Play()
		{
			if (!clip)
				return;
			StandInHost.Output("Sound: " + clip.name);
			m_Playing = true;
			m_StartTime = Time.unscaledTime;
			m_PausedAt = -1f;
		}

		public void Pause()
		{
			if (isPlaying)
				m_PausedAt = Time.unscaledTime;
		}

		public void UnPause()
		{
			if (m_PausedAt < 0f)
				return;
			m_StartTime += Time.unscaledTime - m_PausedAt;
			m_PausedAt = -1f;
		}

		public void Stop()
		{
			m_Playing = false;
			m_PausedAt = -1f;
		}
	}

	public sealed class Microphone
	{
		static string recording;
		public static string[] devices => new[] { "Stand-in microphone" };
		public static bool IsRecording(string deviceName) => recording != null;

		// A silent recording of lengthSec seconds.
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = deviceName ?? devices[0];
			return AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
		}

		public static void End(string deviceName) => recording = null;

		// 0 and 0: any frequency is supported.
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			minFreq = 0;
			maxFreq = 0;
		}
	}
}

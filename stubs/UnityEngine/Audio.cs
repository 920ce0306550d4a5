// Stand-in for the Unity engine (UnityEngine): audio clips, the speaker (AudioSource) and the
// microphone device, whose input is the WAV file named by MICROPHONE_WAV. Plain code, not Unity's.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		private float[] data;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
			return true;
		}
	}

	/// <summary>The speaker: Play prints "&lt;object path&gt;: plays &lt;clip name&gt;" and plays for the clip's length of game time.</summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		private bool playing;
		private float endTime;

		public bool isPlaying { get { return playing && Time.time < endTime; } }

		public void Play()
		{
			if (clip == null)
				return;
			Debug.Log(gameObject.path + ": plays " + clip.name);
			playing = true;
			endTime = Time.time + clip.length;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Pause()
		{
			playing = false;
		}
	}

	/// <summary>The microphone: its input is the WAV file that MICROPHONE_WAV names; without it there is no device.</summary>
	public static class Microphone
	{
		private static Stopwatch clock;
		private static AudioClip recording;

		private static string InputFile
		{
			get
			{
				string file = Environment.GetEnvironmentVariable("MICROPHONE_WAV");
				return string.IsNullOrEmpty(file) || !File.Exists(file) ? null : file;
			}
		}

		public static string[] devices
		{
			get { return InputFile == null ? new string[0] : new[] { "Microphone" }; }
		}

		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			minFreq = maxFreq = InputFile == null ? 0 : WavUtility.ToAudioClip(InputFile).frequency;
		}

		/// <summary>A clip of lengthSec * frequency frames holding the input's samples from its beginning.</summary>
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (InputFile == null || frequency <= 0)
				return null;
			AudioClip input = WavUtility.ToAudioClip(InputFile);
			var samples = new float[input.samples * input.channels];
			input.GetData(samples, 0);
			recording = AudioClip.Create("Microphone", lengthSec * frequency, input.channels, frequency, false);
			recording.SetData(samples, 0);
			clock = Stopwatch.StartNew();
			return recording;
		}

		/// <summary>The frames elapsed in real time since Start, at most the clip's length.</summary>
		public static int GetPosition(string deviceName)
		{
			if (clock == null)
				return 0;
			return (int)Math.Min(clock.Elapsed.TotalSeconds * recording.frequency, recording.samples);
		}

		public static void End(string deviceName)
		{
			clock = null;
			recording = null;
		}
	}
}

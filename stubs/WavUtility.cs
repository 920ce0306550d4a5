// Stand-in for the WavUtility script (AudioClip to and from 16-bit PCM WAV files); the WAV format
// itself is handed on to the NAudio.Core package.
using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class WavUtility
{
	/// <summary>The clip as a 16-bit PCM WAV; with saveAsFile it is also written, named by the time,
	/// into persistentDataPath/dirname, and filepath is that file's path.</summary>
	public static byte[] FromAudioClip(AudioClip audioClip, out string filepath, bool saveAsFile, string dirname)
	{
		var samples = new float[audioClip.samples * audioClip.channels];
		audioClip.GetData(samples, 0);
		var stream = new MemoryStream();
		using (var writer = new WaveFileWriter(stream, new WaveFormat(audioClip.frequency, 16, audioClip.channels)))
		{
			writer.WriteSamples(samples, 0, samples.Length);
		}
		byte[] bytes = stream.ToArray();
		string dir = Path.Combine(Application.persistentDataPath, dirname);
		filepath = Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".wav");
		if (saveAsFile)
		{
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(filepath, bytes);
		}
		return bytes;
	}

	/// <summary>Reads a WAV file into a clip named after the file.</summary>
	public static AudioClip ToAudioClip(string filePath)
	{
		using (var reader = new WaveFileReader(filePath))
		{
			ISampleProvider provider = reader.ToSampleProvider();
			int channels = reader.WaveFormat.Channels;
			var samples = new float[reader.SampleCount * channels];
			int read = provider.Read(samples, 0, samples.Length);
			AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(filePath), read / channels, channels, reader.WaveFormat.SampleRate, false);
			clip.SetData(samples, 0);
			return clip;
		}
	}
}

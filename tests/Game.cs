using NAudio.Midi;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One start of the game through the player's scene, with its own PERSISTENT_DATA_PATH.
/// Commands run as the player runs them, one a frame, but the frames are stepped without waiting.</summary>
public sealed class Game : IDisposable
{
	public readonly string DataPath;
	private readonly StringWriter output = new StringWriter();
	private readonly TextWriter console = Console.Out;

	public Game(string dataPath = null, string microphone = null, Action<string> beforeStart = null)
	{
		DataPath = dataPath ?? Directory.CreateTempSubdirectory("marimba").FullName;
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("MICROPHONE_WAV", microphone);
		beforeStart?.Invoke(DataPath);
		MarimbaBar.BarWidth = 120;
		MarimbaBar.BarDistance = 10;
		Console.SetOut(output);
		Scene.Build();
		PlayerLoop.Step();
		Assert.DoesNotContain("Exception", Output);
	}

	/// <summary>All that the game printed so far.</summary>
	public string Output => output.ToString();

	/// <summary>Runs the commands and returns what they printed; none may throw.</summary>
	public string Do(params string[] commands)
	{
		int start = output.GetStringBuilder().Length;
		foreach (string command in commands)
		{
			float wait = Commands.Execute(command);
			for (int frame = 0; frame <= Math.Round(wait * 60); frame++)
				PlayerLoop.Step();
		}
		string printed = output.ToString().Substring(start);
		Assert.DoesNotContain("Exception", printed);
		Assert.DoesNotContain("no active", printed);
		return printed;
	}

	public static GameObject Find(string path) => GameObject.Find(path);

	/// <summary>An object by its full path from its root, active or not.</summary>
	public static GameObject At(string path)
	{
		string[] parts = path.Split('/', 2);
		return PlayerLoop.Roots.Find(root => root.name == parts[0]).transform.Find(parts[1]).gameObject;
	}

	/// <summary>A component of the active object at that path (or its end), or of the object at that full path.</summary>
	public static T Get<T>(string path) => (GameObject.Find(path) ?? At(path)).GetComponent<T>();

	public static bool Active(string path) => GameObject.Find(path) != null;

	/// <summary>The number of markers on a bar's circle (child 1) or sub-rect (child 2).</summary>
	public static int Markers(string note, int child = 1) => Find("Content/" + note).transform.GetChild(child).childCount;

	public static AudioSource Source(string note, int index) => Find(note.Contains("/") ? note : "Content/" + note).GetComponents<AudioSource>()[index];

	public void Dispose() => Console.SetOut(console);

	/// <summary>Writes a 16-bit mono WAV file at 44100 Hz whose samples rise from 0 by 1/65536 each.</summary>
	public static void WriteWav(string path, double seconds)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using var writer = new NAudio.Wave.WaveFileWriter(path, new NAudio.Wave.WaveFormat(44100, 16, 1));
		float[] samples = Enumerable.Range(0, (int)(seconds * 44100)).Select(i => (i % 32768) / 32768f).ToArray();
		writer.WriteSamples(samples, 0, samples.Length);
	}

	/// <summary>Writes a MIDI file at 480 ticks a quarter note: tempo changes (tick, bpm), then notes
	/// (tick, channel, note, length in ticks), each channel on its own track.</summary>
	public static void WriteMidi(string path, (long tick, int bpm)[] tempos, params (long tick, int channel, int note, int length)[] notes)
	{
		var events = new MidiEventCollection(1, 480);
		events.AddTrack();
		events.AddTrack();
		foreach (var tempo in tempos)
			events.AddEvent(new TempoEvent(60000000 / tempo.bpm, tempo.tick), 0);
		long end = 0;
		foreach (var note in notes)
		{
			var on = new NoteOnEvent(note.tick, note.channel + 1, note.note, 100, note.length);
			events.AddEvent(on, note.channel == 0 ? 0 : 1);
			events.AddEvent(on.OffEvent, note.channel == 0 ? 0 : 1);
			end = Math.Max(end, note.tick + note.length);
		}
		for (int track = 0; track < 2; track++)
			events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, end), track);
		events.PrepareForExport();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		MidiFile.Export(path, events);
	}
}

// Stand-in for the DryWetMidi library (Melanchall.DryWetMidi.Smf and .Smf.Interaction): only the
// members SongNoteBuilder calls. Reading the file is handed on to the NAudio.Midi package.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;

namespace Melanchall.DryWetMidi.Smf
{
	public sealed class MidiFile
	{
		internal NAudio.Midi.MidiFile File { get; private set; }

		public static MidiFile Read(Stream stream)
		{
			return new MidiFile { File = new NAudio.Midi.MidiFile(stream, false) };
		}
	}

	/// <summary>Ticks per quarter note.</summary>
	public sealed class TimeDivision
	{
		private readonly short ticksPerQuarterNote;

		internal TimeDivision(int ticksPerQuarterNote)
		{
			this.ticksPerQuarterNote = (short)ticksPerQuarterNote;
		}

		public short ToInt16()
		{
			return ticksPerQuarterNote;
		}
	}
}

namespace Melanchall.DryWetMidi.Smf.Interaction
{
	/// <summary>Turns ticks into time through every tempo change of the file.</summary>
	public sealed class TempoMap
	{
		private const long DefaultMicrosecondsPerQuarterNote = 500000;
		private readonly List<TempoEvent> changes;

		internal TempoMap(Smf.MidiFile file)
		{
			TimeDivision = new TimeDivision(file.File.DeltaTicksPerQuarterNote);
			changes = file.File.Events.SelectMany(track => track).OfType<TempoEvent>().OrderBy(e => e.AbsoluteTime).ToList();
		}

		public TimeDivision TimeDivision { get; private set; }

		internal long ToMicroseconds(long ticks)
		{
			long ticksPerQuarterNote = TimeDivision.ToInt16();
			long microseconds = 0;
			long lastTick = 0;
			long tempo = DefaultMicrosecondsPerQuarterNote;
			foreach (TempoEvent change in changes)
			{
				if (change.AbsoluteTime >= ticks)
					break;
				microseconds += (change.AbsoluteTime - lastTick) * tempo / ticksPerQuarterNote;
				lastTick = change.AbsoluteTime;
				tempo = change.MicrosecondsPerQuarterNote;
			}
			return microseconds + (ticks - lastTick) * tempo / ticksPerQuarterNote;
		}
	}

	public sealed class MetricTimeSpan
	{
		public MetricTimeSpan(long totalMicroseconds)
		{
			TotalMicroseconds = totalMicroseconds;
		}

		public long TotalMicroseconds { get; private set; }
	}

	public sealed class Note
	{
		public byte NoteNumber { get; internal set; }
		/// <summary>0 to 15.</summary>
		public byte Channel { get; internal set; }
		/// <summary>Start in ticks.</summary>
		public long Time { get; internal set; }
		/// <summary>Length in ticks.</summary>
		public long Length { get; internal set; }

		public T TimeAs<T>(TempoMap tempoMap) where T : class
		{
			// Always a MetricTimeSpan, whatever T is. DryWetMidi also converts to its other time
			// span types.
			return (T)(object)new MetricTimeSpan(tempoMap.ToMicroseconds(Time));
		}
	}

	public static class TempoMapManagingUtilities
	{
		public static TempoMap GetTempoMap(this Smf.MidiFile file)
		{
			return new TempoMap(file);
		}
	}

	public static class NotesManagingUtilities
	{
		/// <summary>Every note of every track, in time order (a List&lt;Note&gt;).</summary>
		public static IEnumerable<Note> GetNotes(this Smf.MidiFile file)
		{
			return file.File.Events.SelectMany(track => track)
				.Where(e => MidiEvent.IsNoteOn(e) && ((NoteOnEvent)e).OffEvent != null)
				.Cast<NoteOnEvent>()
				.Select(e => new Note { NoteNumber = (byte)e.NoteNumber, Channel = (byte)(e.Channel - 1), Time = e.AbsoluteTime, Length = e.NoteLength })
				.OrderBy(note => note.Time)
				.ToList();
		}
	}
}

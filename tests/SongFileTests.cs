using UnityEngine;
using Xunit;

public class SongFileTests
{
	[Fact]
	public void PrepairSongGivesTheNoteRangeAsMainReadsItAndFalseForNoNotes()
	{
		string dir = Directory.CreateTempSubdirectory("midi").FullName;
		Game.WriteMidi(dir + "/song.mid", new[] { (0L, 120) },
			(0, 1, 30, 480), (480, 0, 64, 480), (480, 1, 40, 480), (960, 0, 95, 480), (960, 1, 50, 480), (1440, 0, 86, 480));
		Game.WriteMidi(dir + "/empty.mid", new[] { (0L, 120) });
		SongNoteBuilder builder = new GameObject("builder").AddComponent<SongNoteBuilder>();

		// The first note (30) lies below the bars and counts no more than the later 40 and 95.
		// The first out value is the lowest note, the second the highest.
		Assert.True(builder.prepareSong(File.OpenRead(dir + "/song.mid"), out int first, out int second));
		Assert.Equal((50, 86), (first, second));
		Assert.False(builder.prepareSong(File.OpenRead(dir + "/empty.mid"), out first, out second));
		Assert.Equal((0, 0), (first, second));
	}
}

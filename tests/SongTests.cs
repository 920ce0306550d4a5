/*
 * Each test writes a small MIDI song into the data folder's Songs directory before start and
 * chooses it from the world list with play mode on. The tests then follow markers and sounds along
 * the song clock under each play mode and view mode, and under speed, transpose and tempo changes.
 * A chord's markers appear at its song time and are due 2 s later; Markers counts the markers on a
 * bar. In the tests, channel 0 notes act as the right hand and channel 1 notes as the left.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Learning a song: choosing, playing in the six play modes and four view modes, speed and transpose.</summary>
public class SongTests
{
	/// <summary>Chord A at 0 s (right C5, left C3), chord B at 1 s (left G3 alone), chord C at 2 s (right E5, a roll),
	/// at 120 bpm; markers are due 2 s later. The game starts with it chosen from the world list.</summary>
	internal static Game WithSong(params (long tick, int channel, int note, int length)[] notes)
	{
		// Tuples are (tick, channel, note, length). At 120 bpm, 960 ticks is one second, so the
		// ticks 0, 960 and 1920 fall at 0, 1 and 2 s. The tests show note 50 on bar D3, 55 on G3,
		// 72 on C5 and 76 on E5.
		if (notes.Length == 0)
			notes = new[] { (0L, 0, 72, 480), (0L, 1, 50, 480), (960L, 1, 55, 480), (1920L, 0, 76, 960) };
		// beforeStart receives the data directory before the game starts, so the file is already
		// there when the world list is read.
		var game = new Game(beforeStart: dir => Game.WriteMidi(dir + "/Songs/test.mid", new[] { (0L, 120) }, notes));
		game.Do("click ButtonWorld", "click test", "toggle TogglePlayMode on");
		return game;
	}

	[Fact]
	public void ChoosingASongFromTheMenuLoadsItAndFreePlayKeepsTheSlider()
	{
		using var game = new Game();
		game.Do("click Kiss the rain - Yiruma");
		Assert.Equal("Kiss the rain - Yiruma", Game.Get<Text>("TextSong").text);
		Assert.False(Active("PanelMenu"));
		Slider slider = Game.Get<Slider>("UICanvas/PanelPlayMode/SliderTranspose");
		Assert.Equal((-4f, 4f), (slider.minValue, slider.maxValue));

		game.Do("toggle ToggleMenu on", "click FreePlay");
		Assert.Equal("FreePlay", Game.Get<Text>("TextSong").text);
		Assert.False(Active("UICanvas/ButtonPlay") || Active("UICanvas/TogglePlayMode"));
		Assert.Equal((-4f, 4f), (slider.minValue, slider.maxValue));

		game.Do("toggle ToggleMenu on", "click More songs...");
		Assert.True(Active("WorldCanvas"));
		Assert.False(Active("PanelMenu"));
	}

	[Fact]
	public void PlayingShowsTheMarkersAtTheChordsTimesAndTheyGrowForTwoSeconds()
	{
		using var game = WithSong();
		game.Do("click ButtonPlay", "wait 0.5");
		// At 0.5 s only chord A (C5, D3) has markers; chord B's G3 appears at 1 s.
		Assert.Equal((1, 1, 0), (Game.Markers("C5"), Game.Markers("D3"), Game.Markers("G3")));
		float half = Marker("C5").GetChild(0).localScale.x;
		Assert.InRange(half, 0.43f, 0.48f);
		game.Do("wait 0.6");
		Assert.Equal(1, Game.Markers("G3"));
		game.Do("wait 1");
		// At 2.1 s the marker's inner child has reached its full scale of 0.9.
		Assert.Equal(0.9f, Marker("C5").GetChild(0).localScale.x, 3);
	}

	[Fact]
	public void TheSongStopsItselfASecondAfterTheLastChordAndStopClearsTheMarkers()
	{
		using var game = WithSong();
		game.Do("click ButtonPlay", "wait 0.1");
		Assert.True(Active("MiniC5/SongRect"));
		game.Do("click ButtonStop");
		Assert.Equal((0, 0), (Game.Markers("C5"), Game.Markers("C5", 2)));
		Assert.False(Active("MiniC5/SongRect") || Active("UICanvas/ButtonStop"));
		// Stopping by hand opens the rating panel, which is why later tests click Cancel after
		// ButtonStop.
		Assert.Equal("Rating App", Game.Get<Text>("PanelGeneral/Title/Text").text);

		// In auto mode the last chord, at 2 s, is due at 4 s. One second later the song stops
		// itself, so it is still running at 4.5 s and over by 5.6 s, with no rating panel.
		game.Do("click Cancel", "toggle TogglePlayMode6 on", "click ButtonPlay", "wait 4.5");
		Assert.True(Active("UICanvas/ButtonStop"));
		game.Do("wait 1.1");
		Assert.True(Active("UICanvas/ButtonPlay"));
		Assert.False(Active("UICanvas/ButtonStop") || Active("PanelGeneral"));
	}

	[Fact]
	public void FullModeWaitsForEveryNoteOfTheChord()
	{
		using var game = WithSong();
		// Chord A is due at 2 s. Tapping C5, plus an E4 that is not in the chord, leaves D3
		// pending, so chord B's G3 shows but does not sound.
		game.Do("toggle TogglePlayMode1 on", "click ButtonPlay", "wait 3", "tap C5", "tap E4", "wait 2");
		Assert.Equal((0, 1, 1), (Game.Markers("C5"), Game.Markers("D3"), Game.Markers("G3")));
		Assert.False(Game.Source("G3", 2).isPlaying);
		game.Do("tap D3", "wait 1");
		Assert.Equal(0, Game.Markers("D3"));
		game.Do("tap G3", "wait 0.1");
		Assert.Equal(0, Game.Markers("G3"));
	}

	[Theory]
	[InlineData(2, 2)]
	[InlineData(3, 4)]
	public void RightHandModesWaitForTheRightHandThenPlayTheLeftHand(int mode, int leftSource)
	{
		using var game = WithSong();
		// Mode 2 uses left source 2 and mode 3 uses left source 4. Tapping the left D3 alone
		// clears nothing; the right-hand C5 then plays D3 for the player.
		game.Do("toggle TogglePlayMode" + mode + " on", "click ButtonPlay", "wait 2.5", "tap D3", "wait 1");
		Assert.Equal((1, 1), (Game.Markers("C5"), Game.Markers("D3")));
		game.Do("tap C5");
		Assert.True(Game.Source("D3", leftSource).isPlaying);
		Assert.Equal(0, Game.Markers("D3"));
		game.Do("wait 1");
		// Chord B has no right-hand note, so its left G3 plays on its own once it is due.
		Assert.True(Game.Source("G3", leftSource).isPlaying);
		Assert.Equal(0, Game.Markers("G3"));
	}

	[Fact]
	public void ATapBeforeAChordAppearsCountsNotAndOnlyARightHandTapPlaysTheLeftHand()
	{
		using var game = WithSong();
		// Chord A is tapped away at once; chord B (G3) appears at 1 s.
		game.Do("toggle TogglePlayMode1 on", "click ButtonPlay", "tap C5", "tap D3", "tap G3", "wait 1");
		Assert.Equal(1, Game.Markers("G3"));

		// F6 is in neither chord, so tapping it after chord B appears does not play chord B's
		// left-hand G3.
		game.Do("click ButtonStop", "click Cancel", "toggle TogglePlayMode2 on", "click ButtonPlay", "tap C5", "tap F6", "wait 1", "tap F6");
		Assert.Equal(1, Game.Markers("G3"));
		Assert.False(Game.Source("G3", 2).isPlaying);
	}

	[Fact]
	public void RightOnlyModeHidesTheLeftHandAndPassesItSilently()
	{
		using var game = WithSong();
		// At 1.5 s chord A's left marker is hidden while its right marker shows.
		game.Do("toggle TogglePlayMode4 on", "click ButtonPlay", "wait 1.5");
		Assert.False(Marker("D3").gameObject.activeSelf);
		Assert.True(Marker("C5").gameObject.activeSelf);
		game.Do("wait 1", "tap C5", "wait 1");
		Assert.Equal((0, 0), (Game.Markers("D3"), Game.Markers("G3")));
		Assert.DoesNotContain("plays G3", game.Output);
		Assert.DoesNotContain("plays D3", game.Output);
	}

	[Fact]
	public void RealTimeModeDropsAChordAfterItsGraceTimeAndNeverWaits()
	{
		using var game = WithSong();
		// Chord A is due at 2 s: it is still shown at 2.3 s and dropped by 2.5 s. Chord B, due at
		// 3 s, is gone by 3.5 s, and no tap plays anything.
		game.Do("toggle TogglePlayMode5 on", "click ButtonPlay", "wait 2.3");
		Assert.Equal(1, Game.Markers("C5"));
		game.Do("wait 0.2");
		Assert.Equal((0, 0), (Game.Markers("C5"), Game.Markers("D3")));
		game.Do("wait 1");
		Assert.Equal(0, Game.Markers("G3"));
		Assert.DoesNotContain("plays", game.Output);
	}

	[Fact]
	public void AutoModePlaysEveryNoteOnItsSource()
	{
		using var game = WithSong();
		// At 2.45 s chord A is playing, C5 on source 0 and D3 on source 2. E5 is twice as long
		// (960 ticks) and plays on roll source 1 rather than 0.
		game.Do("toggle TogglePlayMode6 on", "click ButtonPlay", "wait 2.45");
		Assert.True(Game.Source("C5", 0).isPlaying && Game.Source("D3", 2).isPlaying);
		game.Do("wait 2");
		Assert.True(Game.Source("E5", 1).isPlaying);
		Assert.False(Game.Source("E5", 0).isPlaying);
	}

	[Fact]
	public void RectViewLightsTheDueChordsBarsByHandAndRoll()
	{
		// E5 lasts 960 ticks and so counts as a roll; C5# (73) is a right-hand single and C3 (48)
		// a left-hand note. The bars light between 1 s and 2.1 s.
		using var game = WithSong((0, 0, 73, 480), (0, 0, 76, 960), (0, 1, 48, 480));
		game.Do("toggle ToggleViewMode2 on", "click ButtonPlay", "wait 1");
		Assert.False(Active("C5#/Tap/SongRect"));
		game.Do("wait 1.1");
		Assert.Equal(new Color(1, 0, 1), Game.Get<RawImage>("C5#/Tap/SongRect").color);
		Assert.Equal(Color.green, Game.Get<RawImage>("E5/Tap/SongRect").color);
		Assert.Equal(Color.white, Game.Get<RawImage>("C3/Tap/SongRect").color);
		Assert.True(Active("E5/Tap/SongRect/SongRoll"));
		Assert.False(Active("C5#/Tap/SongRect/SongRoll"));
		Assert.False(Active("Content/E5/SongCircle"));
	}

	[Fact]
	public void SubRectViewsMoveTheMarimbaAndTheUIAndBack()
	{
		using var game = WithSong();
		game.Do("toggle ToggleViewMode3 on", "toggle ToggleViewMode4 on");
		// The scroll view moves down 200 and the UI canvas by -352. PanelPlayMode gets +352, which
		// cancels the canvas shift.
		Assert.Equal(-200, Game.Get<RectTransform>("MarimbaScrollView").anchoredPosition.y);
		Assert.Equal(-352, Game.Get<RectTransform>("UICanvas").anchoredPosition.y);
		Assert.Equal(352, Game.Get<RectTransform>("PanelPlayMode").anchoredPosition.y);
		Assert.True(Active("Content/C5/SongSubRect"));
		game.Do("toggle ToggleViewMode1 on");
		Assert.Equal(0, Game.Get<RectTransform>("MarimbaScrollView").anchoredPosition.y);
		Assert.Equal(0, Game.Get<RectTransform>("UICanvas").anchoredPosition.y);
		Assert.Equal(0, Game.Get<RectTransform>("PanelPlayMode").anchoredPosition.y);
		Assert.False(Active("Content/C5/SongSubRect"));
	}

	[Fact]
	public void SpeedCyclesOnBothLabelsAndSetsTheSongsClock()
	{
		using var game = WithSong();
		string[] labels = { "x1.25", "x1.5", "x0.5" };
		foreach (string label in labels)
		{
			game.Do("click ButtonSpeed");
			Assert.Equal(label, Game.Get<Text>("UICanvas/ButtonSpeed/Text").text);
			Assert.Equal(label, Game.Get<Text>("PanelPlayMode/ButtonSpeed/Text").text);
		}
		// At x0.5, chord B's song time of 1 s comes at 2 s of real time, so its marker is absent
		// at 1.8 s and present at 2.2 s.
		game.Do("click ButtonPlay", "wait 1.8");
		Assert.Equal(0, Game.Markers("G3"));
		game.Do("wait 0.4");
		Assert.Equal(1, Game.Markers("G3"));
		// Five presses in all bring the label back to x1, and both speed buttons advance the same
		// cycle.
		game.Do("click PanelPlayMode/ButtonSpeed", "click PanelPlayMode/ButtonSpeed");
		Assert.Equal("x1", Game.Get<Text>("UICanvas/ButtonSpeed/Text").text);
	}

	[Fact]
	public void TransposeMovesTheNotesAndTheirMarkersWithinTheBars()
	{
		using var game = WithSong();
		// A +2 shift moves C5 to D5 and D3 to E3. Markers already on screen move with the notes.
		game.Do("click ButtonPlay", "wait 0.5", "slide SliderTranspose 2");
		Assert.Equal("+2", Game.Get<Text>("SliderTranspose/Text").text);
		Assert.Equal((0, 1, 1), (Game.Markers("C5"), Game.Markers("D5"), Game.Markers("E3")));
		game.Do("wait 2", "tap D5", "wait 0.1");
		Assert.Equal(0, Game.Markers("D5"));
		Assert.True(Game.Source("E3", 2).isPlaying);

		// The range is 48 − lowest note to 89 − highest note: 48 − 50 = -2 and 89 − 76 = 13. This
		// is why -5 stops at -2 and 50 stops at 13.
		game.Do("slide SliderTranspose -5");
		Assert.Equal("-2", Game.Get<Text>("SliderTranspose/Text").text);
		game.Do("slide SliderTranspose 50");
		Assert.Equal(13, Game.Get<Slider>("UICanvas/PanelPlayMode/SliderTranspose").value);
	}

	[Fact]
	public void TempoChangesMoveTheChordsTimes()
	{
		var notes = new[] { (0L, 0, 72, 480), (1440L, 1, 55, 480) };
		// The first 960 ticks at 120 bpm take 1 s, and the remaining 480 ticks at 60 bpm take
		// another 1 s. Tick 1440 therefore falls at 2 s rather than 1.5 s.
		using var game = new Game(beforeStart: dir => Game.WriteMidi(dir + "/Songs/tempo.mid", new[] { (0L, 120), (960L, 60) }, notes));
		game.Do("click ButtonWorld", "click tempo", "click ButtonPlay", "wait 1.9");
		Assert.Equal(0, Game.Markers("G3"));
		game.Do("wait 0.2");
		Assert.Equal(1, Game.Markers("G3"));
	}

	[Fact]
	public void AChordKeepsOnlyItsTwoHighestRightHandNotesAsRightHand()
	{
		// All three notes are on channel 0: C5 (72), G4 (67) and C4 (60). Only the two highest
		// keep the right-hand colour.
		using var game = WithSong((0, 0, 72, 480), (0, 0, 67, 480), (0, 0, 60, 480));
		game.Do("click ButtonPlay", "wait 0.1");
		Color left = new Color(1, 1, 1, 0.55f), right = new Color(0, 1, 0, 0.55f);
		Assert.Equal(right, Marker("C5").GetComponent<RawImage>().color);
		Assert.Equal(right, Marker("G4").GetComponent<RawImage>().color);
		Assert.Equal(left, Marker("C4").GetComponent<RawImage>().color);
	}

	/// <summary>The first marker on a bar's circle.</summary>
	private static Transform Marker(string note) => Game.Find("Content/" + note + "/SongCircle").transform.GetChild(0);

	private static bool Active(string path) => Game.Active(path);
}

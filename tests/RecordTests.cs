/*
 * Drives recording through whole game starts. Each test builds a Game, sometimes with a microphone
 * WAV or with records written before start, and clicks controls through Do. It then checks the
 * active objects, the panel title, the files in DataPath/Records and the records list. Frames are
 * stepped without waiting, so game time moves only as the commands ask.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Recording yourself, and the records list with its player panel.</summary>
public class RecordTests
{
	/// <summary>
	/// Writes three seconds of rising samples into a fresh folder, longer than any take below; Game
	/// hands the path on through MICROPHONE_WAV.
	/// </summary>
	private static string Microphone()
	{
		string path = Directory.CreateTempSubdirectory("microphone").FullName + "/input.wav";
		Game.WriteWav(path, 3);
		return path;
	}

	private static string Title => Game.Get<Text>("PanelGeneral/Title/Text").text;

	/// <summary>
	/// At reaches the list by its full path even while the menu is hidden, where Find sees only
	/// active objects.
	/// </summary>
	private static Transform Records => Game.At("UICanvas/PanelMenu/RecordScrollView/Viewport/Content").transform;

	[Fact]
	public void WithoutAMicrophoneRecordOffersOnlyCancelAndRecordsNothing()
	{
		using var game = new Game();
		game.Do("click ButtonRecord");
		Assert.Equal("Accept Microphone for recording", Title);
		Assert.True(Game.Active("PanelGeneral/ButtonLeft"));
		Assert.False(Game.Active("PanelGeneral/ButtonCenter") || Game.Active("PanelGeneral/ButtonRight"));
		game.Do("click Cancel", "click ButtonRecord", "click Cancel");
		Assert.False(Game.Active("PanelGeneral") || Game.Active("UICanvas/TextRecording"));
	}

	[Fact]
	public void TheFirstPressAsksForThePermissionAndTheNextRecords()
	{
		using var game = new Game(microphone: Microphone());
		game.Do("click ButtonRecord");
		Assert.Equal("Accept Microphone for recording", Title);
		Assert.False(Game.Active("UICanvas/TextRecording"));
		// The first press only asked for the permission, so this second press starts the
		// recording.
		game.Do("click ButtonRecord");
		Assert.False(Game.Active("PanelGeneral"));
		Assert.True(Game.Active("UICanvas/TextRecording"));
	}

	[Fact]
	public void AFreePlayRecordIsSavedFirstInTheListOrCancelledAndFreePlayComesBack()
	{
		using var game = new Game(microphone: Microphone());
		game.Do("click FreePlay", "click ButtonRecord", "click ButtonRecord");
		Assert.True(Game.Active("UICanvas/TextRecording") && Game.Active("UICanvas/ButtonStop"));
		Assert.False(Game.Active("UICanvas/ButtonRecord") || Game.Active("UICanvas/ToggleMenu") || Game.Active("PanelMenu"));
		// For a command that returns 0.5 s, Do steps Math.Round(0.5 * 60) + 1 = 31 frames, about
		// half a second of game time.
		game.Do("wait 0.5", "click ButtonStop");
		Assert.Equal("Save Record", Title);
		game.Do("click Save");
		string file = Assert.Single(Directory.GetFiles(game.DataPath + "/Records"));
		// The newest record is the list's first child, and that entry's first child shows the file
		// name.
		Assert.Equal(Path.GetFileName(file), Records.GetChild(0).GetChild(0).GetComponent<Text>().text);
		Assert.True(Game.Get<Toggle>("ToggleMenu").isOn && Game.Active("PanelMenu"));
		Assert.True(Game.Active("UICanvas/ButtonRecord"));
		Assert.False(Game.Active("UICanvas/ButtonPlay") || Game.Active("UICanvas/TextRecording"));

		// The permission is already granted, so one press starts recording here; Cancel then
		// discards the take.
		game.Do("click ButtonRecord", "click ButtonStop", "click Cancel");
		Assert.Single(Directory.GetFiles(game.DataPath + "/Records"));
		Assert.Equal(1, Records.childCount);
		Assert.True(Game.Active("UICanvas/ButtonRecord"));
		Assert.False(Game.Active("UICanvas/ButtonStop") || Game.Active("PanelGeneral"));
	}

	[Fact]
	public void TheSavedRecordHoldsTheInputForTheTimeBetweenThePresses()
	{
		using var game = new Game(microphone: Microphone());
		game.Do("click FreePlay", "click ButtonRecord", "click ButtonRecord");
		Stopwatch clock = Stopwatch.StartNew();
		// The game clock does not move during this sleep, so the length check below holds only if
		// the record follows real time.
		Thread.Sleep(800);
		game.Do("click ButtonStop");
		double seconds = clock.Elapsed.TotalSeconds;
		game.Do("click Save");
		AudioClip clip = WavUtility.ToAudioClip(Directory.GetFiles(game.DataPath + "/Records")[0]);
		Assert.InRange(clip.length, seconds - 0.1, seconds + 0.1);
		var samples = new float[clip.samples];
		clip.GetData(samples, 0);
		// The input's sample i is (i % 32768) / 32768. Index 30000 lies within the 35280 samples
		// of 0.8 s, so it reads 30000/32768, about 0.9155, only if the take starts at the input's
		// first sample.
		Assert.Equal(30000 / 32768f, samples[30000], 4);
	}

	[Fact]
	public void RecordingAlongASongStartsItAndStopEndsBothAndOffersTheSave()
	{
		using var game = new Game(microphone: Microphone());
		// Without FreePlay, the second press records along a song; the 0.1 s wait gives the frames
		// in which the G4 marker appears.
		game.Do("click ButtonRecord", "click ButtonRecord", "wait 0.1");
		Assert.True(Game.Active("UICanvas/TextRecording"));
		Assert.Equal(1, Game.Markers("G4"));
		game.Do("click ButtonStop");
		Assert.Equal(0, Game.Markers("G4"));
		Assert.Equal("Save Record", Title);
		game.Do("click Save");
		Assert.Single(Directory.GetFiles(game.DataPath + "/Records"));
		Assert.True(Game.Active("UICanvas/ButtonPlay"));
		Assert.False(Game.Active("UICanvas/TextRecording"));
	}

	[Fact]
	public void TheRecordsListHasAnEntryForEachFileAtStart()
	{
		// beforeStart runs before the scene is built, so the list has to be filled from the files
		// at start; the names are sorted because the order of the entries is not checked.
		using var game = new Game(beforeStart: dir =>
		{
			Game.WriteWav(dir + "/Records/first.wav", 0.1);
			Game.WriteWav(dir + "/Records/second.wav", 0.1);
		});
		Assert.Equal(new[] { "first.wav", "second.wav" }, Enumerable.Range(0, Records.childCount).Select(i => Records.GetChild(i).GetChild(0).GetComponent<Text>().text).OrderBy(n => n));
	}

	[Fact]
	public void TheRecordPanelPlaysPausesSharesAndDeletesTheRecord()
	{
		using var game = new Game(beforeStart: dir => Game.WriteWav(dir + "/Records/take.wav", 0.5));
		game.Do("click take.wav");
		Assert.Equal("take.wav", Game.Get<Text>("PanelRecordConsole/Text").text);
		Assert.Contains("UICanvas/PanelRecordConsole: plays take", game.Do("click PanelRecordConsole/ButtonPlay"));
		Assert.True(Game.Active("PanelRecordConsole/ButtonStop") && Game.Active("PanelRecordConsole/ButtonPause"));
		game.Do("click ButtonPause");
		Assert.False(Game.Active("PanelRecordConsole/ButtonPause") || Game.Source("UICanvas/PanelRecordConsole", 0).isPlaying);
		game.Do("click PanelRecordConsole/ButtonStop");
		Assert.True(Game.Active("ButtonDelete") && Game.Active("ButtonShare") && Game.Active("PanelRecordConsole/ButtonPlay"));
		// The wait outlasts the 0.5 s take, so playback has ended by itself when Stop is checked.
		game.Do("click PanelRecordConsole/ButtonPlay", "wait 0.6");
		Assert.True(Game.Active("ButtonDelete"));
		Assert.False(Game.Active("PanelRecordConsole/ButtonStop"));

		Assert.Contains("share " + game.DataPath + "/Records/take.wav", game.Do("click ButtonShare"));
		game.Do("click ButtonDelete");
		Assert.Equal("Delete take.wav record?", Game.Get<Text>("PanelRecordConsole/Text").text);
		game.Do("click ButtonDeleteCancel");
		Assert.Equal("take.wav", Game.Get<Text>("PanelRecordConsole/Text").text);
		game.Do("click ButtonDelete", "click ButtonDeleteOk");
		Assert.False(File.Exists(game.DataPath + "/Records/take.wav"));
		Assert.False(Game.Active("PanelRecordConsole"));
		Assert.Equal(0, Records.childCount);
	}
}

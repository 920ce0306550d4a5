/*
 * The tests check what a fresh start shows: the startup output, the default song, the tutorial
 * panel with the menu open, the song list, the bar layout and the transpose range. AssertRect
 * compares a bar's exact position and size and is also used by ScreenTests.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheTutorialStateTheSongListAndTheBarsWhereUpdateViewPutsThem()
	{
		using var game = new Game();
		Assert.Contains("Main\n", game.Output);
		Assert.Contains("banner hidden", game.Output);
		Assert.Single(game.Output.Split('\n'), line => line.StartsWith("notification"));
		Assert.Equal("Happy birthday", Game.Get<Text>("TextSong").text);
		Assert.True(Game.Active("UICanvas/ButtonPlay") && Game.Active("UICanvas/ButtonRecord") && Game.Active("UICanvas/TogglePlayMode"));
		Assert.True(Game.Get<Toggle>("ToggleMenu").isOn && Game.Active("PanelTrain"));
		Transform songs = Game.Find("SongScrollView/Viewport/Content").transform;
		// The world list stays empty until ButtonWorld is clicked.
		Assert.Equal(0, Game.At("WorldCanvas/SongScrollView/Viewport/Content").transform.childCount);
		Assert.Equal(SongList.SongNames, Enumerable.Range(0, songs.childCount).Select(i => songs.GetChild(i).GetChild(0).GetComponent<Text>().text));

		Transform bars = Game.Find("MarimbaScrollView/Viewport/Content").transform;
		// Children 3 to 44 of the content are the 42 bars for MIDI 48 to 89, and child 3 of each
		// bar holds its label.
		var labels = Enumerable.Range(3, 42).Select(i => bars.GetChild(i).GetChild(3).GetComponent<Text>().text).ToList();
		Assert.Equal(Enumerable.Range(48, 42).Select(Scene.NoteName).OrderBy(n => n), labels.OrderBy(n => n));
		Assert.Equal(("C3", "F6"), (labels[0], labels[39]));
		// Natural bars sit at their index × 130 (C4 is 7, F6 is 24). A sharp sits halfway between,
		// so C3# is at 0.5 × 130 = 65.
		AssertRect("C4", 910, 48, 120, 552);
		AssertRect("C3#", 65, 550, 120, 450);
		AssertRect("F6", 3120, 164, 120, 436);

		// Song 1 spans MIDI 48..79.
		Slider slider = Game.Get<Slider>("UICanvas/PanelPlayMode/SliderTranspose");
		// The range is 48 − 48 = 0 up to 89 − 79 = 10.
		Assert.Equal((0f, 10f), (slider.minValue, slider.maxValue));
	}

	internal static void AssertRect(string note, float x, float y, float width, float height)
	{
		RectTransform rect = Game.Get<RectTransform>("Content/" + note);
		Assert.Equal((x, y, width, height), (rect.anchoredPosition.x, rect.anchoredPosition.y, rect.sizeDelta.x, rect.sizeDelta.y));
	}
}

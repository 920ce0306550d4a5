/*
 * Two MIDI files are written into Songs before start, and opening the world list shows both.
 * Choosing one closes the canvas, loads its title and note range, and makes it playable; the close
 * button hides the canvas again.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
	[Fact]
	public void ChoosingAWorldSongLoadsItsTitleAndNoteRange()
	{
		using var game = new Game(beforeStart: dir =>
		{
			Game.WriteMidi(dir + "/Songs/Low Tune.mid", new[] { (0L, 90) }, (0, 0, 60, 480), (480, 1, 50, 480));
			Game.WriteMidi(dir + "/Songs/High Tune.mid", new[] { (0L, 90) }, (0, 0, 86, 480), (480, 1, 70, 480));
		});
		game.Do("click ButtonWorld");
		Transform list = Game.Find("WorldCanvas/SongScrollView/Viewport/Content").transform;
		// The names are sorted before comparing, so the order of the list does not matter.
		Assert.Equal(new[] { "High Tune", "Low Tune" }, Enumerable.Range(0, 2).Select(i => list.GetChild(i).GetChild(0).GetComponent<Text>().text).OrderBy(n => n));

		game.Do("click High Tune");
		Assert.False(Game.Active("WorldCanvas"));
		Assert.Equal("High Tune", Game.Get<Text>("TextSong").text);
		Assert.True(Game.Active("UICanvas/ButtonPlay"));
		Slider slider = Game.Get<Slider>("UICanvas/PanelPlayMode/SliderTranspose");
		// The range is 48 − 70 = -22 up to 89 − 86 = 3.
		Assert.Equal((-22f, 3f), (slider.minValue, slider.maxValue));
		game.Do("click ButtonPlay", "wait 0.1");
		Assert.Equal(1, Game.Markers("D6"));

		// Stopping opens the rating panel, so Cancel closes it before the world list is reopened.
		game.Do("click ButtonStop", "click Cancel", "click ButtonWorld", "click WorldCanvas/ButtonClose");
		Assert.False(Game.Active("WorldCanvas"));
	}
}

/*
 * Each test starts a fresh Game inside a using block, sends text commands through Do, and checks
 * either the printed output or scene objects looked up by path. Together the tests cover tapping
 * and roll counting, note labels, zoom and bar spacing, scrolling, the menu toggles, the rating
 * dialog, the training panel, the weekly notification, the banner and interstitials. Trigger and
 * Plays are shared readers: one reads a bar's animator and the other counts printed play lines.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing the bars, and the rest of the screen.</summary>
public class ScreenTests
{
	/// <summary>
	/// Reads the last trigger set on the bar's Tap animator, so both the pressed and released
	/// states can be checked by name.
	/// </summary>
	private static string Trigger(string note) => Game.Get<Animator>("Content/" + note + "/Tap").lastTrigger;

	/// <summary>
	/// Counts the output lines that end in "/note: plays note". Each such line marks one sound
	/// started on that bar.
	/// </summary>
	private static int Plays(string output, string note) => output.Split('\n').Count(line => line.EndsWith("/" + note + ": plays " + note));

	[Fact]
	public void TappingABarPlaysItsYarnAndShowsTheTapUntilTheSoundEnds()
	{
		using var game = new Game();
		string printed = game.Do("tap C4");
		Assert.Contains("MarimbaCanvas/MarimbaScrollView/Viewport/Content/C4: plays C4", printed);
		// Source index 0 is the one a single tap starts; the roll in the next test sounds on index
		// 1.
		Assert.True(Game.Source("C4", 0).isPlaying);
		Assert.Equal("TapTrigger", Trigger("C4"));
		game.Do("wait 0.6");
		Assert.Equal("UnTapTrigger", Trigger("C4"));
	}

	[Fact]
	public void TouchesWithinAThirdOfASecondCountUpAndTheThirdPlaysTheRollUnlessOneSounds()
	{
		using var game = new Game();
		// With no wait between them, all three taps fall inside a third of a second. The third tap
		// starts the roll on source 1.
		Assert.Equal(3, Plays(game.Do("tap C4", "tap C4", "tap C4"), "C4"));
		Assert.True(Game.Source("C4", 1).isPlaying);
		// The 0.4 s wait starts a new count, but the roll from the first run is still sounding.
		// The third tap of this run therefore prints nothing, which leaves two plays.
		Assert.Equal(2, Plays(game.Do("wait 0.4", "tap C4", "tap C4", "tap C4"), "C4"));
		game.Do("wait 2");
		// After 2 s the earlier sounds have ended, so a lone tap reports Single. A 0.35 s gap is
		// longer than a third of a second, so the next tap is also Single.
		Assert.Contains("Single", game.Do("tap C4"));
		Assert.Contains("Single", game.Do("wait 0.35", "tap C4"));
	}

	[Fact]
	public void ToggleLabelHidesAndShowsEveryNoteLabel()
	{
		using var game = new Game();
		game.Do("toggle ToggleLabel off");
		// C3 and F6 are the two ends of the bar range, so checking them covers both edges.
		Assert.False(Game.Active("Content/C3/TextNote") || Game.Active("Content/F6/TextNote"));
		game.Do("toggle ToggleLabel on");
		Assert.True(Game.Active("Content/C3/TextNote") && Game.Active("Content/F6/TextNote"));
	}

	[Fact]
	public void ZoomAndDistanceMoveTheBarsWithinTheirLimits()
	{
		using var game = new Game();
		RectTransform content = Game.Get<RectTransform>("MarimbaScrollView/Viewport/Content");
		Transform body = Game.Find("MarimbaBody3").transform;
		Assert.Equal(93.009f, body.eulerAngles.z, 3);
		game.Do("click ButtonZoomIn");
		// In every asserted case the content width is 25 × (BarWidth + BarDistance) and C4's x is
		// 7 × (BarWidth + BarDistance). At start this gives 25 × 130 = 3250 and 7 × 130 = 910; one
		// zoom step adds 20 to the width, giving 3750 and 1050.
		StartTests.AssertRect("C4", 1050, 48, 140, 552);
		Assert.Equal(3750, content.sizeDelta.x);
		Assert.NotEqual(93.009f, body.eulerAngles.z, 3);
		// Eight steps of 20 take the width from 140 to its 300 limit, so the last two clicks
		// change nothing: 25 × 310 = 7750.
		game.Do(Enumerable.Repeat("click ButtonZoomIn", 10).ToArray());
		Assert.Equal((300, 7750f), (MarimbaBar.BarWidth, content.sizeDelta.x));
		// Eleven steps down from 300 would reach 80, but the width stops at 100: 25 × 110 = 2750.
		game.Do(Enumerable.Repeat("click ButtonZoomOut", 11).ToArray());
		Assert.Equal((100, 2750f), (MarimbaBar.BarWidth, content.sizeDelta.x));

		// Five steps move the distance from 10 to 30, 4 per click: 25 × 130 = 3250, and C4 sits at
		// 7 × 130 = 910.
		game.Do(Enumerable.Repeat("click ButtonIncDistance", 5).ToArray());
		Assert.Equal((30, 3250f), (MarimbaBar.BarDistance, content.sizeDelta.x));
		StartTests.AssertRect("C4", 910, 48, 100, 552);
		game.Do(Enumerable.Repeat("click ButtonDecDistance", 5).ToArray());
		Assert.Equal((10, 2750f), (MarimbaBar.BarDistance, content.sizeDelta.x));
	}

	[Fact]
	public void ScrollingMovesTheBarsByTheHandlesLeftAnchorTimesTheContentWidth()
	{
		using var game = new Game();
		game.Do("scroll PositionScrollBar 0.5");
		Scrollbar scrollbar = Game.Get<Scrollbar>("PositionScrollBar");
		float anchor = Game.Get<RectTransform>("MiniMarimba/Handle").anchorMin.x;
		// The handle's left anchor is the value times (1 − handle size). For example, a size of
		// 0.2 gives 0.5 × 0.8 = 0.4.
		Assert.Equal(0.5f * (1 - scrollbar.size), anchor, 4);
		// 3250 is the content width at start, so the bars shift left by the anchor fraction of
		// that width.
		Assert.Equal(-anchor * 3250, Game.Get<RectTransform>("MarimbaScrollView/Viewport/Content").anchoredPosition.x, 2);
	}

	[Fact]
	public void TheMenuAndPlayModeTogglesSwitchEachOtherOff()
	{
		using var game = new Game();
		game.Do("toggle TogglePlayMode on");
		Assert.False(Game.Get<Toggle>("ToggleMenu").isOn || Game.Active("PanelMenu"));
		Assert.True(Game.Active("PanelPlayMode"));
		game.Do("toggle ToggleMenu on");
		Assert.False(Game.Get<Toggle>("TogglePlayMode").isOn || Game.Active("PanelPlayMode"));
	}

	[Fact]
	public void RateOpensTheStorePageAndCancelOnlyCloses()
	{
		using var game = new Game();
		game.Do("click ButtonRate");
		Assert.Equal("Rating App", Game.Get<Text>("PanelGeneral/Title/Text").text);
		// Cancel closes the panel without printing an open line. Rate prints the store-page open
		// line and also closes it.
		Assert.DoesNotContain("open", game.Do("click Cancel"));
		Assert.False(Game.Active("PanelGeneral"));
		Assert.Contains("open https://play.google.com/store/apps/details?id=com.cymezo.marimba", game.Do("click ButtonRate", "click Rate"));
		Assert.False(Game.Active("PanelGeneral"));
	}

	[Fact]
	public void DontShowTrainingKeepsThePanelHiddenAfterARestart()
	{
		string dataPath;
		using (var game = new Game())
		{
			// Closing with ButtonClose does not save anything: the second start shows the panel
			// again so that ButtonDontShowTrain can be clicked.
			game.Do("click PanelTrain/ButtonClose");
			Assert.False(Game.Active("PanelTrain"));
			dataPath = game.DataPath;
		}
		// Passing the first run's data path keeps the saved preferences across starts.
		using (var game = new Game(dataPath))
		{
			game.Do("click ButtonDontShowTrain");
			Assert.False(Game.Active("PanelTrain"));
			Assert.Equal(1, PlayerPrefs.GetInt("TrainValue", 0));
		}
		using (new Game(dataPath))
			Assert.False(Game.Active("PanelTrain"));
	}

	[Fact]
	public void EachStartSchedulesOneWeeklyReminderForNextSaturdayEvening()
	{
		// Searching from tomorrow means the expected date is always strictly in the future. If
		// today is a Saturday, it is the Saturday a week later.
		DateTime saturday = DateTime.Today.AddDays(1);
		while (saturday.DayOfWeek != DayOfWeek.Saturday)
			saturday = saturday.AddDays(1);
		string expected = "notification on MarimbaChannel: \"Hello Weekend\" \"Don't miss Marimba Real\" at "
			+ saturday.ToString("yyyy-MM-dd") + " 20:00 Saturday, repeats every 7.00:00:00 (1 scheduled)";
		using (var game = new Game())
			Assert.Contains(expected, game.Output);
		using (var game = new Game())
			Assert.Contains(expected, game.Output);
	}

	[Fact]
	public void TheBannerShowsOnlyInSubRectViewsOutsidePlay()
	{
		using var game = new Game();
		// EndsWith checks only the last printed line, that is, the banner state after the final
		// command.
		Assert.EndsWith("banner shown\n", game.Do("toggle TogglePlayMode on", "toggle ToggleViewMode3 on"));
		Assert.EndsWith("banner hidden\n", game.Do("click ButtonPlay"));
		// The stop opens the rating panel, and Cancel closes it before play mode is turned back
		// on.
		Assert.EndsWith("banner shown\n", game.Do("click ButtonStop", "click Cancel", "toggle TogglePlayMode on", "toggle ToggleViewMode4 on"));
		Assert.EndsWith("banner hidden\n", game.Do("toggle ToggleViewMode2 on"));
	}

	[Fact]
	public void InterstitialsShowByChanceOnChoosingASongAndOnEveryFifthStoppedPlay()
	{
		using var game = new Game();
		// Sixty song choices that produce a count strictly between 0 and 60 show the ad appears by
		// chance, neither never nor always.
		int shown = Enumerable.Range(0, 60).Count(i =>
			game.Do("toggle ToggleMenu on", "click Happy birthday").Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown"));
		Assert.InRange(shown, 1, 59);
		Assert.DoesNotContain("interstitial", game.Do("click ButtonPlay", "click ButtonStop", "click Cancel"));
		Assert.Contains("interstitial YOUR_INTERSTITIAL_2_AD_UNIT_ID shown", game.Do("click ButtonPlay", "click ButtonStop"));
		// The loop counts stops 6 to 9, none of which shows an ad. The next stop, the tenth, shows
		// one again, five after the last.
		for (int stop = 6; stop < 10; stop++)
			Assert.DoesNotContain("interstitial", game.Do("click ButtonPlay", "click ButtonStop"));
		Assert.Contains("interstitial YOUR_INTERSTITIAL_2_AD_UNIT_ID shown", game.Do("click ButtonPlay", "click ButtonStop"));
	}
}

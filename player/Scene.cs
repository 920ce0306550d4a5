// The Unity player's part: builds the scene's objects that the scripts look up, by name and child
// index, with their components, the prefabs and each control's wiring, as the scene file would
// hold them (shared/DESIGN.md, "The scene"). Placeholders are empty objects that keep the indices.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>The bars' child order in the marimba's content, as Main expects it.</summary>
	public static readonly int[] BarMidi = {48,50,52,53,55,57,59,49,51,54,56,58,60,62,64,65,67,69,71,61,63,66,68,70,72,74,76,77,79,81,83,73,75,78,80,82,84,86,88,89,85,87};

	/// <summary>
	/// Indexed by midi % 12. Sharps are two characters, so NoteName can put the octave between
	/// letter and sign.
	/// </summary>
	private static readonly string[] PitchNames = {"C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B"};

	/// <summary>The bar's label: C3, C3#, ... F6.</summary>
	public static string NoteName(int midi)
	{
		string pitch = PitchNames[midi % 12];
		// Midi 61 gives "C#" and 61 / 12 - 1 = 4, so "C4#". Midi 48 gives "C3" and midi 89 gives
		// "F6".
		return pitch.Substring(0, 1) + (midi / 12 - 1) + pitch.Substring(1);
	}

	/// <summary>Starts a new scene, as the player loads it at start.</summary>
	public static void Build()
	{
		PlayerLoop.Reset();

		// WorldCanvas finds Main by this exact name, so renaming the object breaks song choice
		// from the world list.
		GameObject cameraObject = new GameObject("Main Camera");
		Camera camera = cameraObject.AddComponent<Camera>();
		// In Unity terms a half-height of 540 at 16:9 is a 1920 by 1080 view.
		camera.orthographicSize = 540;
		camera.aspect = 16.0f / 9.0f;
		cameraObject.AddComponent<AudioSource>();
		Main main = cameraObject.AddComponent<Main>();
		SongNoteBuilder builder = cameraObject.AddComponent<SongNoteBuilder>();
		cameraObject.AddComponent<Notification>();

		Color greenWithAlpha = new Color(0, 1, 0, 0.55f);
		GameObject note1 = Prefab("SongNotePrefab1");
		builder.SongNotePrefab1 = Image(note1, greenWithAlpha);
		// The prefab's children keep this order: Ring at index 0, active; Centre at 1 and Roll at
		// 2, both inactive.
		Image(Make("Ring", note1), greenWithAlpha);
		Image(Make("Centre", note1, false), Color.green);
		Image(Make("Roll", note1, false), greenWithAlpha);
		GameObject note2 = Prefab("SongNotePrefab2");
		builder.SongNotePrefab2 = Image(note2, Color.green);
		Image(Make("Roll", note2, false), Color.green);
		builder.BlastEffectPrefab = Prefab("BlastEffectPrefab").AddComponent<ParticleSystem>();

		BuildUI(main);
		BuildMarimba();
		BuildWorld();
	}

	private static void BuildUI(Main main)
	{
		GameObject ui = new GameObject("UICanvas");

		// UICanvas children in order: PositionScrollBar 0, the four distance and zoom buttons 1 to
		// 4, ToggleLabel 5, ToggleMenu 6, Play 7, Stop 8, Record 9, TogglePlayMode 10, ButtonSpeed
		// 11, TextSong 12, TextRecording 13, World 14, Rate 15.
		GameObject positionScrollBar = Make("PositionScrollBar", ui);
		Scrollbar scrollbar = positionScrollBar.AddComponent<Scrollbar>();
		positionScrollBar.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 100);
		GameObject miniMarimba = Make("MiniMarimba", positionScrollBar);
		// One mini bar per BarMidi entry, in the same order, so the mini bars are MiniMarimba's
		// children 0 to 41.
		foreach (int midi in BarMidi)
		{
			GameObject miniBar = Make("Mini" + NoteName(midi), miniMarimba);
			miniBar.AddComponent<MiniMarimbaBar>();
			Image(Make("SongRect", miniBar, false), Color.white);
		}
		// Made after the 42 bars, the handle is MiniMarimba's last child, index 42.
		scrollbar.handleRect = Make("Handle", miniMarimba).GetComponent<RectTransform>();

		Button(ui, "ButtonZoomIn", main._on_ButtonZoomIn_pressed);
		Button(ui, "ButtonZoomOut", main._on_ButtonZoomOut_pressed);
		Button(ui, "ButtonIncDistance", main._on_ButtonIncDistance_pressed);
		Button(ui, "ButtonDecDistance", main._on_ButtonDecDistance_pressed);
		// Initial states are set here, but the listeners are only added at the end of BuildUI, so
		// no handler sees these start values.
		Toggle toggleLabel = Toggle(ui, "ToggleLabel", true);
		Toggle toggleMenu = Toggle(ui, "ToggleMenu", true);
		Button(ui, "ButtonPlay", main._on_ButtonPlay_pressed);
		Button(ui, "ButtonStop", main._on_ButtonStop_pressed);
		Button(ui, "ButtonRecord", main._on_ButtonRecord_pressed);
		Toggle togglePlayMode = Toggle(ui, "TogglePlayMode", false);
		Label(Button(ui, "ButtonSpeed", main._on_ButtonSpeed_pressed), "x1");
		Text(Make("TextSong", ui), "");
		Text(Make("TextRecording", ui), "Recording...");
		Button(ui, "ButtonWorld", main._on_ButtonWorld_pressed);
		Button(ui, "ButtonRate", main._on_ButtonRate_pressed);
		// Fills index 16, so the panels follow at 17 (PanelMenu) through 21 (PanelTrain).
		Make("Placeholder", ui);

		GameObject panelMenu = Make("PanelMenu", ui);
		// Four placeholders put SongScrollView at index 4 and RecordScrollView at 5.
		for (int i = 0; i < 4; i++)
			Make("Placeholder", panelMenu);
		SongList songList = ScrollContent(panelMenu, "SongScrollView").AddComponent<SongList>();
		songList.ButtonSongPrefab = ListButtonPrefab("ButtonSong");
		songList.ButtonSongPrefab.onClick.AddListener(songList.ButtonSongPrefab.gameObject.AddComponent<ButtonSong>()._on_pressed);
		RecordList recordList = ScrollContent(panelMenu, "RecordScrollView").AddComponent<RecordList>();
		recordList.ButtonRecordPrefab = ListButtonPrefab("ButtonRecord");
		recordList.ButtonRecordPrefab.onClick.AddListener(recordList.ButtonRecordPrefab.gameObject.AddComponent<ButtonRecord>()._on_pressed);

		GameObject panelPlayMode = Make("PanelPlayMode", ui, false);
		ToggleGroup playModes = panelPlayMode.AddComponent<ToggleGroup>();
		UnityAction<bool>[] playModeHandlers = {main._on_TogglePlayMode1_toggled, main._on_TogglePlayMode2_toggled, main._on_TogglePlayMode3_toggled,
			main._on_TogglePlayMode4_toggled, main._on_TogglePlayMode5_toggled, main._on_TogglePlayMode6_toggled};
		for (int i = 0; i < playModeHandlers.Length; i++)
		{
			// Play mode 2 (i == 1) starts on. The group and listener are attached after isOn is
			// set, so the start value reaches no handler.
			Toggle toggle = Toggle(panelPlayMode, "TogglePlayMode" + (i + 1), i == 1);
			toggle.group = playModes;
			toggle.onValueChanged.AddListener(playModeHandlers[i]);
		}
		ToggleGroup viewModes = panelPlayMode.AddComponent<ToggleGroup>();
		UnityAction<bool>[] viewModeHandlers = {main._on_ToggleViewMode1_toggled, main._on_ToggleViewMode2_toggled, main._on_ToggleViewMode3_toggled,
			main._on_ToggleViewMode4_toggled};
		for (int i = 0; i < viewModeHandlers.Length; i++)
		{
			Toggle toggle = Toggle(panelPlayMode, "ToggleViewMode" + (i + 1), i == 0);
			toggle.group = viewModes;
			toggle.onValueChanged.AddListener(viewModeHandlers[i]);
		}
		GameObject sliderObject = Make("SliderTranspose", panelPlayMode);
		Slider slider = sliderObject.AddComponent<Slider>();
		// Three placeholders make the value Text the slider's child 3.
		for (int i = 0; i < 3; i++)
			Make("Placeholder", sliderObject);
		Text(Make("Text", sliderObject), "0");
		slider.onValueChanged.AddListener(sliderObject.AddComponent<SliderTranspose>()._on_Slider_changed);
		Label(Button(panelPlayMode, "ButtonSpeed", main._on_ButtonSpeed_pressed), "x1");

		GameObject panelGeneral = Make("PanelGeneral", ui, false);
		WelraTraSimplePanelBehaviour simplePanel = panelGeneral.AddComponent<WelraTraSimplePanelBehaviour>();
		// PanelGeneral's children are Title (holding a Text) at 0, Text at 1, then the left,
		// centre and right buttons at 2 to 4.
		Text(Make("Text", Make("Title", panelGeneral)), "");
		Text(Make("Text", panelGeneral), "");
		Label(Button(panelGeneral, "ButtonLeft", simplePanel._on_ButtonLeft_pressed), "");
		Label(Button(panelGeneral, "ButtonCenter", simplePanel._on_ButtonCenter_pressed), "");
		Label(Button(panelGeneral, "ButtonRight", simplePanel._on_ButtonRight_pressed), "");

		GameObject panelRecordConsole = Make("PanelRecordConsole", ui, false);
		WelraTraMusicConsolePanelBehaviour console = panelRecordConsole.AddComponent<WelraTraMusicConsolePanelBehaviour>();
		panelRecordConsole.AddComponent<AudioSource>();
		Button(panelRecordConsole, "ButtonClose", console.hide);
		// ButtonClose is child 0 and Text child 1. The placeholder keeps ButtonDelete at 3, with
		// the other buttons after it in this order.
		Text(Make("Text", panelRecordConsole), "");
		Make("Placeholder", panelRecordConsole);
		Button(panelRecordConsole, "ButtonDelete", console._on_ButtonDelete_pressed);
		Button(panelRecordConsole, "ButtonShare", console._on_ButtonShare_pressed);
		Button(panelRecordConsole, "ButtonPlay", console._on_ButtonPlay_pressed);
		Button(panelRecordConsole, "ButtonStop", console._on_ButtonStop_pressed);
		Button(panelRecordConsole, "ButtonPause", console._on_ButtonPause_pressed);
		Button(panelRecordConsole, "ButtonDeleteCancel", console._on_ButtonDeleteCancel_pressed);
		Button(panelRecordConsole, "ButtonDeleteOk", console._on_ButtonDeleteOk_pressed);

		GameObject panelTrain = Make("PanelTrain", ui);
		Button(panelTrain, "ButtonClose", () => panelTrain.SetActive(false));
		// Listeners run in the order added, so Main's handler runs before the panel is hidden.
		Button(panelTrain, "ButtonDontShowTrain", main._on_ButtonDontShowTrain_pressed).onClick.AddListener(() => panelTrain.SetActive(false));

		scrollbar.onValueChanged.AddListener(main._on_PositionScrollBar_changed);
		toggleLabel.onValueChanged.AddListener(main._on_ToggleLabel_toggled);
		// The menu panel's visibility changes before Main's handler runs; the same order holds for
		// PanelPlayMode below.
		toggleMenu.onValueChanged.AddListener(panelMenu.SetActive);
		toggleMenu.onValueChanged.AddListener(main._on_ToggleMenu_toggled);
		togglePlayMode.onValueChanged.AddListener(panelPlayMode.SetActive);
		togglePlayMode.onValueChanged.AddListener(main._on_TogglePlayMode_toggled);
	}

	private static void BuildMarimba()
	{
		GameObject marimbaCanvas = new GameObject("MarimbaCanvas");
		// MarimbaScrollView is the canvas's child 1.
		Make("Placeholder", marimbaCanvas);
		GameObject content = Make("Content", Make("Viewport", Make("MarimbaScrollView", marimbaCanvas)));
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(3250, 1452);
		// The three body objects take content indices 0 to 2, so the bars sit at 3 to 44 in
		// BarMidi order.
		for (int i = 1; i <= 3; i++)
			Make("MarimbaBody" + i, content);
		foreach (int midi in BarMidi)
		{
			// Named by NoteName, so a tap command takes a name such as "C4#".
			GameObject bar = Make(NoteName(midi), content);
			bar.AddComponent<MarimbaBar>();
			for (int i = 0; i < 5; i++)
				bar.AddComponent<AudioSource>();
			// Each bar's children: Tap at 0, with an Animator and an inactive SongRect holding an
			// inactive SongRoll; SongCircle at 1, active; SongSubRect at 2, inactive; TextNote at
			// 3.
			GameObject tap = Make("Tap", bar);
			tap.AddComponent<Animator>();
			GameObject songRect = Make("SongRect", tap, false);
			Image(songRect, Color.white);
			Image(Make("SongRoll", songRect, false), Color.white);
			Make("SongCircle", bar);
			Make("SongSubRect", bar, false);
			Text(Make("TextNote", bar), "");
		}
	}

	private static void BuildWorld()
	{
		GameObject worldCanvas = new GameObject("WorldCanvas");
		worldCanvas.AddComponent<WorldCanvas>().ButtonWorldSongPrefab = ListButtonPrefab("ButtonWorldSong");
		// ButtonClose is child 0 and SongScrollView child 1, the order WorldCanvas relies on.
		Button(worldCanvas, "ButtonClose", () => worldCanvas.SetActive(false));
		ScrollContent(worldCanvas, "SongScrollView");
	}

	private static GameObject Make(string name, GameObject parent, bool active = true)
	{
		GameObject obj = new GameObject(name);
		// Inactive objects hide their subtrees from Commands.Find and from show.
		obj.transform.SetParent(parent.transform);
		obj.SetActive(active);
		return obj;
	}

	/// <summary>An object kept out of the scene, for Instantiate to copy.</summary>
	private static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		// Removed from Roots, a prefab is never searched or printed.
		PlayerLoop.Roots.Remove(prefab);
		return prefab;
	}

	private static Button ListButtonPrefab(string name)
	{
		GameObject prefab = Prefab(name);
		// The Text is child 0, which WorldCanvas labels via GetChild(0).
		Text(Make("Text", prefab), "");
		return prefab.AddComponent<Button>();
	}

	private static GameObject ScrollContent(GameObject parent, string name)
	{
		return Make("Content", Make("Viewport", Make(name, parent)));
	}

	private static Button Button(GameObject parent, string name, UnityAction onClick)
	{
		Button button = Make(name, parent).AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	private static void Label(Button button, string text)
	{
		Text(Make("Text", button.gameObject), text);
	}

	private static Toggle Toggle(GameObject parent, string name, bool isOn)
	{
		Toggle toggle = Make(name, parent).AddComponent<Toggle>();
		toggle.isOn = isOn;
		return toggle;
	}

	private static void Text(GameObject obj, string text)
	{
		obj.AddComponent<Text>().text = text;
	}

	private static RawImage Image(GameObject obj, Color color)
	{
		RawImage image = obj.AddComponent<RawImage>();
		image.color = color;
		return image;
	}
}

/*
 * Runs the marimba scene: Start finds the UI objects by fixed child indices, fills two
 * pitch-indexed bar arrays, loads song 1 and lays the bars out. A GameState value decides which
 * buttons are visible. Every handler that changes it must then call updateViewForGameState, which
 * also shows or hides the ad banner. Song choice, play, record and stop handlers move between the
 * states and drive SongNoteBuilder and WelraTraRecorder. Stop stores the microphone position in a
 * static field so the save panel callback can write the recording afterwards. Zoom and spacing
 * handlers change static bar sizes and the content width, then relayout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Main : MonoBehaviour {

	/// <summary>
	/// Slot n holds the bar for MIDI note MarimbaBar.MIDI_C3 + n, filled in Start; being public
	/// static, any class can read it.
	/// </summary>
	public static MarimbaBar[] MarimbaBars;
	public static MiniMarimbaBar[] MiniMarimbaBars;

	/// <summary>
	/// The MIDI table below lists 25 naturals (7 + 7 + 7 + 4).
	/// </summary>
	private const int TOTAL_WHITE_MARIMBA_BAR = 25 ;
	/// <summary>
	/// Bar i is child i + 3 of the scroll content; child 2 is marimbaBody3.
	/// </summary>
	private const int MARIMBA_BASE_CHILD = 3 ;

	/// <summary>
	/// Order matches the child order in the scroll content and the mini bar strip: per octave the
	/// naturals, then the sharps. The 42 entries cover 48..89 once each, so every slot of the bar
	/// arrays gets filled.
	/// </summary>
	private static readonly int[] MARIMBA_BAR_MIDI = new int[]{48,50,52,53,55,57,59,49,51,54,56,58,60,62,64,65,67,69,71,61,63,66,68,70,72,74,76,77,79,81,83,73,75,78,80,82,84,86,88,89,85,87};

	/// <summary>
	/// Parallel to SONG_SPEED_MODIFIER; index 2 is x1, matching the default speedIndex.
	/// </summary>
	private static readonly string[] SONG_SPEED_MODIFIER_NAME = new string[]{"x0.5","x0.75","x1","x1.25","x1.5"};
	private static readonly float[] SONG_SPEED_MODIFIER = new float[]{0.5f,0.75f,1f,1.25f,1.5f};

	/// <summary>
	/// Starting at 3 makes the first stop after playing reach 4 and open the rating panel; later
	/// counts of 5, 10, 15 show an interstitial.
	/// </summary>
	private int admobCount = 3;

	/// <summary>
	/// Index into the two speed arrays, cycled by _on_ButtonSpeed_pressed.
	/// </summary>
	private int speedIndex = 2;
	private enum GameState{
		FREEPLAY,
		TUTORIAL,
		FREEPLAY_RECORD,
		TUTORIAL_PLAY,
		TUTORIAL_RECORD

	};
	/// <summary>
	/// Read by updateViewForGameState, BannerInState and _on_tapMarimbaBar, so a change here takes
	/// effect only after updateViewForGameState runs.
	/// </summary>
	private GameState gameState;


	/// <summary>
	/// Every branch sets the same eight objects, so the visible controls depend only on the current
	/// state and not on the previous one.
	/// </summary>
	private void updateViewForGameState(){
		switch(gameState){
		case GameState.FREEPLAY:
			toggleMenu.SetActive (true);
			buttonPlay.SetActive (false);
			buttonStop.SetActive (false);
			buttonRecord.SetActive (true);
			togglePlayMode.SetActive (false);
			buttonSpeed.SetActive (false);
			textRecording.SetActive (false);
			buttonWorld.SetActive (true);
			break;
		case GameState.TUTORIAL:
			toggleMenu.SetActive (true);
			buttonPlay.SetActive (true);
			buttonStop.SetActive (false);
			buttonRecord.SetActive (true);
			togglePlayMode.SetActive (true);
			buttonSpeed.SetActive (false);
			textRecording.SetActive (false);
			buttonWorld.SetActive (true);
			break;
		case GameState.FREEPLAY_RECORD:
			toggleMenu.SetActive (false);
			// Hiding the menu toggle also unchecks it, so the menu is closed when the toggle shows
			// again.
			toggleMenu.GetComponent<Toggle> ().isOn = false;
			buttonPlay.SetActive (false);
			buttonStop.SetActive (true);
			buttonRecord.SetActive (false);
			togglePlayMode.SetActive (false);
			buttonSpeed.SetActive (false);
			textRecording.SetActive (true);
			buttonWorld.SetActive (false);
			break;
		case GameState.TUTORIAL_PLAY:
			toggleMenu.SetActive (false);
			toggleMenu.GetComponent<Toggle> ().isOn = false;
			buttonPlay.SetActive (false);
			buttonStop.SetActive (true);
			buttonRecord.SetActive (true);
			togglePlayMode.SetActive (true);
			buttonSpeed.SetActive (true);
			textRecording.SetActive (false);
			buttonWorld.SetActive (false);
			break;
		case GameState.TUTORIAL_RECORD:
				toggleMenu.SetActive (false);
				toggleMenu.GetComponent<Toggle> ().isOn = false;
				buttonPlay.SetActive (false);
				buttonStop.SetActive (true);
				buttonRecord.SetActive (false);
				togglePlayMode.SetActive (true);
				buttonSpeed.SetActive (true);
				textRecording.SetActive (true);
				buttonWorld.SetActive (false);
				break;
		}


		// Runs last so the banner decision uses the state just applied.
		BannerInState();
	}

	// Use this for initialization
	private void Start () {

		Admob.initAdmob();

		// An orthographic size is half the view height in world units; size 5 and aspect 16/9 give
		// a height of 10 and a width of about 17.8.
		ScreenHeight = GetComponent<Camera>().orthographicSize * 2.0f;
		ScreenWidth = ScreenHeight * GetComponent<Camera>().aspect ;

		
		uiCanvas = GameObject.Find("UICanvas");
		marimbaCanvas = GameObject.Find ("MarimbaCanvas");
		worldCanvas = GameObject.Find ("WorldCanvas");
		// These fixed child indices tie the code to the scene hierarchy; reordering children in
		// UICanvas would return the wrong objects.
		positionScrollBar = uiCanvas.transform.GetChild(0).gameObject;
		toggleMenu = uiCanvas.transform.GetChild(6).gameObject;
		buttonPlay = uiCanvas.transform.GetChild(7).gameObject;
		buttonStop = uiCanvas.transform.GetChild(8).gameObject;
		buttonRecord = uiCanvas.transform.GetChild(9).gameObject;
		togglePlayMode = uiCanvas.transform.GetChild(10).gameObject;
		buttonSpeed = uiCanvas.transform.GetChild(11).gameObject;
		textSong = uiCanvas.transform.GetChild(12).gameObject;
		textRecording = uiCanvas.transform.GetChild(13).gameObject;
		buttonWorld = uiCanvas.transform.GetChild(14).gameObject;
		buttonRate = uiCanvas.transform.GetChild(15).gameObject;
		recordScrollViewContent = uiCanvas.transform.GetChild(17).GetChild(5).GetChild(0).GetChild(0).gameObject ;
		sliderTranspose = uiCanvas.transform.GetChild(18).Find("SliderTranspose").gameObject;
		buttonSpeed2 = uiCanvas.transform.GetChild(18).Find("ButtonSpeed").gameObject;
		panelGeneral = uiCanvas.transform.GetChild(19).gameObject;
		panelRecordConsole = uiCanvas.transform.GetChild(20).gameObject;
		panelTrain = uiCanvas.transform.GetChild(21).gameObject;

		// The training panel stays visible until the TrainValue preference is 1, which
		// _on_ButtonDontShowTrain_pressed stores.
		panelTrain.SetActive(PlayerPrefs.GetInt("TrainValue",0) != 1);


		recordAudioSource = GetComponent<AudioSource>();
		marimbaScrollView = marimbaCanvas.transform.GetChild(1).gameObject;
		marimbaScrollViewContent = marimbaScrollView.transform.GetChild(0).GetChild(0).gameObject ;
		marimbaBody3 = marimbaScrollViewContent.transform.GetChild(2).gameObject ;

		// The UI strip spans the full screen width at a fixed height of 152.
		uiCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenWidth , 152);

		MarimbaBars = new MarimbaBar[MARIMBA_BAR_MIDI.Length];
		MiniMarimbaBars = new MiniMarimbaBar[MARIMBA_BAR_MIDI.Length];
		
		marimbaCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenWidth , ScreenHeight+200);
		marimbaScrollView.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenWidth , 1452);
		
		// Bars are stored by MIDI offset, not child order, so the arrays end up sorted by pitch.
		// For example i = 7 is MIDI 49, taken from child 10 into slot 49 - MIDI_C3. Midi is set
		// before init so init can use it; mini bars sit at child i with no base offset.
		for(int i=0 ; i<MARIMBA_BAR_MIDI.Length ; i++){
			MarimbaBars [MARIMBA_BAR_MIDI[i]-MarimbaBar.MIDI_C3] = marimbaScrollViewContent.transform.GetChild(i+MARIMBA_BASE_CHILD).GetComponent<MarimbaBar>();
			MarimbaBars [MARIMBA_BAR_MIDI[i]-MarimbaBar.MIDI_C3].Midi = MARIMBA_BAR_MIDI[i];
			MarimbaBars [MARIMBA_BAR_MIDI[i]-MarimbaBar.MIDI_C3].init ();
			MiniMarimbaBars [MARIMBA_BAR_MIDI[i]-MarimbaBar.MIDI_C3] = positionScrollBar.transform.GetChild(0).GetChild(i).GetComponent<MiniMarimbaBar>();
			MiniMarimbaBars [MARIMBA_BAR_MIDI[i]-MarimbaBar.MIDI_C3].Midi = MARIMBA_BAR_MIDI[i];
			MiniMarimbaBars [MARIMBA_BAR_MIDI[i]-MarimbaBar.MIDI_C3].init ();
		}

		worldCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(ScreenWidth , ScreenHeight+200);
		// init runs while the canvas is still active; the canvas is then hidden until
		// _on_ButtonWorld_pressed shows it.
		worldCanvas.GetComponent<WorldCanvas>().init();
		worldCanvas.SetActive(false);

		Debug.Log ("Main");

		// The scene opens in tutorial mode on song 1, which needs the view update below.
		gameState = GameState.TUTORIAL;

		int songMaxMidiRef ;
		int songMinMidiRef;

		// When prepareSong returns false, the transpose slider is not reinitialised.
		if(GetComponent<SongNoteBuilder> ().prepareSong (1,out songMinMidiRef,out songMaxMidiRef)){
			// The slider range keeps a transposed song inside MIDI 48..89. A song spanning 60..72
			// gives -12..17: 60 - 12 = 48 and 72 + 17 = 89.
			sliderTranspose.GetComponent<SliderTranspose>().init(-songMinMidiRef+MarimbaBar.MIDI_C3,MarimbaBar.MIDI_F6-songMaxMidiRef);
		}


		updateViewForGameState ();

			textSong.GetComponent<Text> ().text = SongList.SongNames[1] ;

			updateView ();
	}

	// Update is called once per frame
	private void Update () {
		
	}

	/// <summary>
	/// Relays out every bar, then rotates marimbaBody3 to follow the top bar, sizes the position
	/// scrollbar and realigns the content. Zoom and spacing handlers call it after each change.
	/// </summary>
	private void updateView(){
		for(int i=0 ; i<MARIMBA_BAR_MIDI.Length ; i++){
			marimbaScrollViewContent.transform.GetChild(i+MARIMBA_BASE_CHILD).GetComponent<MarimbaBar>().updateView();
		}
		
		// Angle of the top bar's anchored position from the origin, converted to degrees;
		// 180/3.14159 approximates 180/π. A position of (100, 100) gives 45, so the body turns to
		// 135.
		float a = Mathf.Atan(MarimbaBars[MarimbaBar.MIDI_F6-MarimbaBar.MIDI_C3].GetComponent<RectTransform>().anchoredPosition.y/(MarimbaBars[MarimbaBar.MIDI_F6-MarimbaBar.MIDI_C3].GetComponent<RectTransform>().anchoredPosition.x))*180/3.14159f;
		marimbaBody3.transform.eulerAngles = new Vector3(0, 0, 90+a);
		
		// Visible fraction of the content: a 1000 wide view over 2500 wide content gives 0.4;
		// wider views cap at 1.
		positionScrollBar.GetComponent<Scrollbar>().size = Mathf.Min(marimbaScrollView.GetComponent<RectTransform>().sizeDelta.x/marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta.x,1);

		_on_PositionScrollBar_changed (0);
	}

	/// <summary>
	/// The value argument is ignored. The offset comes from child 42 of the mini bar strip, the
	/// object after the 42 mini bars: anchorMin.x 0.25 on content 2000 wide moves the content to x
	/// = -500.
	/// </summary>
	public void _on_PositionScrollBar_changed(float value){
		float contentPos = -positionScrollBar.transform.GetChild(0).GetChild(42).GetComponent<RectTransform>().anchorMin.x*marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta.x;
		marimbaScrollViewContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(contentPos , marimbaScrollViewContent.GetComponent<RectTransform>().anchoredPosition.y);
	}
	
	/// <summary>
	/// A 20 step in bar width widens the content by 500, which is 25 × 20; the step is skipped if
	/// it would pass BAR_MAX_WIDTH.
	/// </summary>
	public void _on_ButtonZoomIn_pressed(){
		if((MarimbaBar.BarWidth+20)<=MarimbaBar.BAR_MAX_WIDTH){
			MarimbaBar.BarWidth+=20;
			marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta = marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta + new Vector2(500 , 0);
			updateView();
		}
	}
	
	public void _on_ButtonZoomOut_pressed(){
		if((MarimbaBar.BarWidth-20)>=MarimbaBar.BAR_MIN_WIDTH){
			MarimbaBar.BarWidth-=20;
			marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta = marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta - new Vector2(500 , 0);
			updateView();
		}
	}

	/// <summary>
	/// A 5 step in spacing changes the content width by 125, which is 25 × 5, within the min and
	/// max distance bounds.
	/// </summary>
	public void _on_ButtonIncDistance_pressed(){
		if((MarimbaBar.BarDistance+5)<=MarimbaBar.BAR_MAX_DISTANCE){
			MarimbaBar.BarDistance+=5;
			marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta = marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta + new Vector2(125 , 0);
			updateView();
		}
	}

	public void _on_ButtonDecDistance_pressed(){
		if((MarimbaBar.BarDistance-5)>=MarimbaBar.BAR_MIN_DISTANCE){
			MarimbaBar.BarDistance-=5;
			marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta = marimbaScrollViewContent.GetComponent<RectTransform>().sizeDelta - new Vector2(125 , 0);
			updateView();
		}
	}

	/// <summary>
	/// Shows or hides the note labels on all 42 bars.
	/// </summary>
	public void _on_ToggleLabel_toggled(bool isOn){
		if(isOn)
			for(int i=0 ; i<MarimbaBars.Length ; i++){
				MarimbaBars[i].enableTextNote();
			}
		else
			for(int i=0 ; i<MarimbaBars.Length ; i++){
				MarimbaBars[i].disableTextNote();
			}
	}

	/// <summary>
	/// Same flow as choosing a built-in song, but the notes come from a stream and the title from
	/// songName; it uses showInterstitial1 rather than showInterstitial.
	/// </summary>
	public void _on_chooseWorldSong(Stream songStream , string songName){
		Admob.showInterstitial1 (1,3);
		
		gameState = GameState.TUTORIAL;


		int songMaxMidiRef ;
		int songMinMidiRef;
		
		if(GetComponent<SongNoteBuilder> ().prepareSong (songStream,out songMinMidiRef,out songMaxMidiRef)){
			sliderTranspose.GetComponent<SliderTranspose>().init(-songMinMidiRef+MarimbaBar.MIDI_C3,MarimbaBar.MIDI_F6-songMaxMidiRef);
		}
		
		updateViewForGameState ();

		textSong.GetComponent<Text> ().text = songName;

		toggleMenu.GetComponent<Toggle> ().isOn = false;
	}

	/// <summary>
	/// -1 opens the world song canvas and returns with no ad; 0 is free play with no song prepared;
	/// other values load that built-in song. Value also indexes SongList.SongNames, so it must be
	/// within that list.
	/// </summary>
	public void _on_chooseSong(int value){
		if(value==-1){
			_on_ButtonWorld_pressed();
			toggleMenu.GetComponent<Toggle> ().isOn = false;
			return;
		}

		Admob.showInterstitial (1,4);

		if (value == 0) {
			gameState = GameState.FREEPLAY;
		} else {
			gameState = GameState.TUTORIAL;

			int songMaxMidiRef ;
			int songMinMidiRef;
	
			if(GetComponent<SongNoteBuilder> ().prepareSong (value,out songMinMidiRef,out songMaxMidiRef)){
				sliderTranspose.GetComponent<SliderTranspose>().init(-songMinMidiRef+MarimbaBar.MIDI_C3,MarimbaBar.MIDI_F6-songMaxMidiRef);
			}
		}

		updateViewForGameState ();

		textSong.GetComponent<Text> ().text = SongList.SongNames[value] ;

		toggleMenu.GetComponent<Toggle> ().isOn = false;
	}

	public void _on_ButtonPlay_pressed(){
		// The state is switched before startSong so taps during the song are accepted by
		// _on_tapMarimbaBar.
		gameState = GameState.TUTORIAL_PLAY;
		updateViewForGameState ();

		GetComponent<SongNoteBuilder> ().startSong();

	}

	/// <summary>
	/// stopSong runs in every state; only the recording and tutorial play states also change
	/// gameState.
	/// </summary>
	public void _on_ButtonStop_pressed(){
		GetComponent<SongNoteBuilder> ().stopSong ();

		switch (gameState) {
		case GameState.FREEPLAY_RECORD:
		case GameState.TUTORIAL_RECORD:
			// Kept in a static field because the save callback runs later and has no Main
			// instance.
			microphonePosition = WelraTraRecorder.stopRecord();

			// The save callback acts on button id 1; any other id only closes the panel.
			panelGeneral.GetComponent<WelraTraSimplePanelBehaviour> ().init ("Save Record", "Do you want save record?", "Cancel", null, "Save", new PanelSaveRecordBehaviour ());
			panelGeneral.SetActive (true);
			buttonStop.SetActive (false);

			if (gameState == GameState.FREEPLAY_RECORD) {
				gameState = GameState.FREEPLAY;
			} else {
				gameState = GameState.TUTORIAL;
			}
			break;

		case GameState.TUTORIAL_PLAY:
			gameState = GameState.TUTORIAL;

			// Counts stops after tutorial play; the fourth opens the rating panel, and every
			// multiple of 5 shows an interstitial.
			admobCount++;
			if (admobCount == 4) {
				_on_ButtonRate_pressed();
			} else if (admobCount%5 == 0) {
				Admob.showInterstitial2 (1,1);
			}
			break;
		}

		updateViewForGameState ();
	}

	/// <summary>
	/// The menu and play mode toggles exclude each other: turning one on turns the other off.
	/// </summary>
	public void _on_ToggleMenu_toggled(bool isOn){
		if(isOn)
			togglePlayMode.GetComponent<Toggle> ().isOn = false;
	}

	public void _on_TogglePlayMode_toggled(bool isOn){
		if(isOn)
			toggleMenu.GetComponent<Toggle> ().isOn = false;
	}

	/// <summary>
	/// Taps reach SongNoteBuilder only while a tutorial song is playing or recording.
	/// </summary>
	public void _on_tapMarimbaBar(int midi){
		if(gameState == GameState.TUTORIAL_PLAY || gameState == GameState.TUTORIAL_RECORD){
			GetComponent<SongNoteBuilder>().tapNote(midi);
		}
	}
	/// <summary>
	/// Each play mode handler ignores the off call, so deselecting a toggle never changes the mode.
	/// </summary>
	public void _on_TogglePlayMode1_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().choosePlayMode (SongNoteBuilder.GamePlayMode.PLAY_MODE_FULL);
		}
	}
	
	public void _on_TogglePlayMode2_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().choosePlayMode (SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA);
		}
	}
	
	public void _on_TogglePlayMode3_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().choosePlayMode (SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO);
		}
	}
	
	public void _on_TogglePlayMode4_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().choosePlayMode (SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY);
		}
	}
	
	public void _on_TogglePlayMode5_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().choosePlayMode (SongNoteBuilder.GamePlayMode.PLAY_MODE_REAL_TIME);
		}
	}

	public void _on_TogglePlayMode6_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().choosePlayMode (SongNoteBuilder.GamePlayMode.PLAY_MODE_AUTO);
		}
	}
	
	
	/// <summary>
	/// BannerInState reads the view mode, but these handlers don't call it, so the banner follows
	/// the new mode only at the next state update.
	/// </summary>
	public void _on_ToggleViewMode1_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().chooseViewMode (SongNoteBuilder.GameViewMode.VIEW_MODE_CIRCLE);
		}
	}
	
	public void _on_ToggleViewMode2_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().chooseViewMode (SongNoteBuilder.GameViewMode.VIEW_MODE_RECT);
		}
	}
	
	public void _on_ToggleViewMode3_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().chooseViewMode (SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT);
		}
	}
	
	public void _on_ToggleViewMode4_toggled(bool isOn){
		if (isOn) {
			GetComponent<SongNoteBuilder> ().chooseViewMode (SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT);
		}
	}

	public void _on_ButtonSpeed_pressed(){
		// Pre-increment then modulo cycles 2 → 3 → 4 → 0 → 1 → 2; both speed buttons get the same
		// label.
		speedIndex = ++speedIndex%5;
		buttonSpeed.transform.GetChild(0).GetComponent<Text>().text = SONG_SPEED_MODIFIER_NAME[speedIndex];
		buttonSpeed2.transform.GetChild(0).GetComponent<Text>().text = SONG_SPEED_MODIFIER_NAME[speedIndex];
		GetComponent<SongNoteBuilder>().setSpeed(SONG_SPEED_MODIFIER[speedIndex]);
	}

	public void _on_ButtonRecord_pressed(){
		// Without microphone permission, only the permission panel is shown and the state stays
		// unchanged.
		if (WelraTraRecorder.checkRecordPermission ()) {

			panelGeneral.SetActive (false);

			// If startRecord returns false, the state and view are left as they were.
			if (WelraTraRecorder.startRecord (recordAudioSource, 1200)) {

				switch(gameState){
				case GameState.FREEPLAY:
					gameState = GameState.FREEPLAY_RECORD;
					break;
					
				case GameState.TUTORIAL:
					// Recording from tutorial mode also starts the song so both run together.
					GetComponent<SongNoteBuilder> ().startSong ();
					gameState = GameState.TUTORIAL_RECORD;
					break;

				case GameState.TUTORIAL_PLAY:
					gameState = GameState.TUTORIAL_RECORD;
					break;
				}
				updateViewForGameState ();

			}
		} else {
			// Only a Cancel button is given; PanelPermissionBehaviour closes the panel on id -1.
			panelGeneral.GetComponent<WelraTraSimplePanelBehaviour>().init("Accept Microphone for recording" , "Accept when System Popup appears \n or Go to Settings/Apps/Malimba Real/Permissions" , "Cancel" , null , null ,new PanelPermissionBehaviour());
			panelGeneral.SetActive(true);
		}
	
	}

	public void _on_chooseRecord(string recordName , GameObject objRef){
		// Loads the WAV from the Records folder under persistentDataPath and hands it with the
		// list item to the console panel.
		panelRecordConsole.GetComponent<WelraTraMusicConsolePanelBehaviour>().show(WavUtility.ToAudioClip(Application.persistentDataPath+"/Records/"+recordName) , recordName , objRef);
	}

	public void _on_ButtonWorld_pressed(){
		worldCanvas.GetComponent<WorldCanvas>().show();
	}

	public void _on_ButtonRate_pressed(){
		panelGeneral.GetComponent<WelraTraSimplePanelBehaviour> ().init ("Rating App", "Your 5-stars is our goal", "Cancel", null, "Rate", new PanelRatingBehaviour ());
		panelGeneral.SetActive (true);
	}

	/// <summary>
	/// Hides the training panel from the next Start on; the panel itself is not closed here.
	/// </summary>
	public void _on_ButtonDontShowTrain_pressed(){
		PlayerPrefs.SetInt ("TrainValue", 1);
	}

	/// <summary>
	/// The banner shows only in free play or tutorial with one of the two subrect view modes; every
	/// other case hides it.
	/// </summary>
	public void BannerInState(){
		switch(gameState){
		case GameState.FREEPLAY:
		case GameState.TUTORIAL:
			if(SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT || SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT ){
				Admob.showBanner();
			}else{
				Admob.hideBanner();
			}
			break;

		default:
			Admob.hideBanner();

			break;
		}
	}

	/// <summary>
	/// These callbacks hold no Main reference, so they can only use Main's static fields, such as
	/// panelGeneral.
	/// </summary>
	private class PanelPermissionBehaviour : WelraTraSimplePanelBehaviour.ICallback{
		public void _on_ButtonPanel_pressed(int id){
			// Only id -1 closes the panel; other ids leave it open.
			if(id == -1)
				panelGeneral.SetActive(false);
		}
	}

	private class PanelSaveRecordBehaviour : WelraTraSimplePanelBehaviour.ICallback{
		public void _on_ButtonPanel_pressed(int id){
			// Id 1 saves the recording up to the position stored at stop, adds it to the record
			// list and reopens the menu; every id closes the panel.
			if (id == 1) {
				recordScrollViewContent.GetComponent<RecordList> ().addNewRecord (WelraTraRecorder.saveRecord (recordAudioSource, microphonePosition, "Records"));
				toggleMenu.GetComponent<Toggle> ().isOn = true;
			}
			
			panelGeneral.SetActive (false);
		}
	}
	
	private class PanelRatingBehaviour : WelraTraSimplePanelBehaviour.ICallback{
		public void _on_ButtonPanel_pressed(int id){
			// Id 1 opens the store rating page; every id closes the panel.
			if(id == 1)
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.cymezo.marimba");
			panelGeneral.SetActive (false);
		}
	}

	/// <summary>
	/// World-unit screen size computed in Start from the camera.
	/// </summary>
	private float ScreenHeight;
	private float ScreenWidth;
	
	private GameObject uiCanvas;
	private GameObject marimbaCanvas;
	private GameObject worldCanvas;
	private GameObject marimbaBody3;
	private GameObject positionScrollBar;
	private GameObject marimbaScrollView;
	private GameObject marimbaScrollViewContent;
	/// <summary>
	/// Static so the nested panel callbacks and updateViewForGameState share the same objects; they
	/// are set in Start, so nothing may use them before it runs.
	/// </summary>
	private static GameObject toggleMenu;
	private static GameObject buttonPlay;
	private static GameObject buttonStop;
	private static GameObject buttonRecord;
	private static GameObject togglePlayMode;
	private static GameObject buttonSpeed;
	private static GameObject textSong;
	private static GameObject textRecording;
	private static GameObject buttonWorld;
	private static GameObject buttonRate;
	private static GameObject recordScrollViewContent;
	private static GameObject panelGeneral;
	private GameObject panelRecordConsole;
	private GameObject panelTrain;
	private GameObject sliderTranspose;
	private GameObject buttonSpeed2;

	/// <summary>
	/// The camera's AudioSource, used both to start recording and to save it in the save callback.
	/// </summary>
	private static AudioSource recordAudioSource;

	private static int microphonePosition;

}

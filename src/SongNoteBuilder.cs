/*
 * Turns a MIDI song into timed note markers on the marimba keys, moves them along as the song
 * plays, and removes them when they are played. prepareSong reads the file and the key range, and
 * startSong groups notes that share a start tick into chords, held in time order in songNoteList.
 * Update then advances a song clock, makes each chord's markers appear, grow and become due.
 * Depending on the play mode, the clock either waits at a due chord until tapNote removes its
 * notes, or plays and clears the chord itself. The static view and play modes are shared with the
 * nested marker class, and view, play-mode, transpose and speed changes can be applied while a
 * song is running.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Melanchall.DryWetMidi.Smf;
using Melanchall.DryWetMidi.Smf.Interaction;

public class SongNoteBuilder : MonoBehaviour
{
	/// <summary>
	/// Picks which markers the bars show, as applied in chooseViewMode: circles only, rectangles,
	/// sub-rectangles only, or sub-rectangles plus rectangles.
	/// </summary>
	public enum GameViewMode
	{
		VIEW_MODE_CIRCLE,
		VIEW_MODE_RECT,
		VIEW_MODE_SUBRECT,
		VIEW_MODE_SUBRECT_AND_RECT,
	}

	/// <summary>
	/// Decides who plays a due chord in Update and tapNote. FULL and REAL_TIME take taps on every
	/// note. The three right-hand modes take taps on right-hand notes only, with left-hand notes
	/// played automatically or not at all. AUTO ignores taps.
	/// </summary>
	public enum GamePlayMode
	{
		PLAY_MODE_FULL,
		PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA,
		PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO,
		PLAY_MODE_RIGHT_ONLY,
		PLAY_MODE_REAL_TIME,
		PLAY_MODE_AUTO,
	}

	private static readonly Color COLOR_WHITE_WITH_ALPHA_140 = new Color(1.0f, 1.0f, 1.0f, 0.55f);
	private static readonly Color COLOR_PINK = new Color(1.0f, 0.0f, 1.0f);
	private static readonly Color COLOR_PINK_WITH_ALPHA_140 = new Color(1.0f, 0.0f, 1.0f, 0.55f);
	private static readonly Color COLOR_GREEN_WITH_ALPHA_140 = new Color(0.0f, 1.0f, 0.0f, 0.55f);

	/// <summary>
	/// Indexed by midi - MIDI_C3. Each entry is the child index under SongNoteType.Parent that
	/// holds that key's marker containers, so a note number outside the table's range throws when
	/// used.
	/// </summary>
	private static readonly int[] MIDI_POS = new int[]
	{
		3, 10,4, 11, 5, 6, 12,7, 13, 8, 14,9, 15,
		22,16, 23,17, 18, 24,19, 25,20, 26,21, 27,
		34,28, 35,29, 30, 36,31, 37,32, 38,33, 39,
		43,40, 44,41, 42
	};

	/// <summary>
	/// One note of a chord: its pitch, hand and roll flag, its song time in seconds, and the two UI
	/// markers it creates when it appears.
	/// </summary>
	class SongNoteType
	{
		/// <summary>
		/// These four statics are set once in Start, so appear and disappear only work after Start
		/// has run.
		/// </summary>
		public static RawImage NotePrefab1;
		public static RawImage NotePrefab2;
		public static ParticleSystem EffectPrefab;
		public static Transform Parent;

		public int midi;
		public bool isRightHand;
		public bool isRoll;
		private int noteLength;
		public float timeToAppear;

		/// <summary>
		/// Stays null until appear runs, so code elsewhere uses a null check to tell chords not yet
		/// shown from those on screen.
		/// </summary>
		public RawImage objRef;
		public RawImage subrectObjRef;

		public SongNoteType(int midi, bool isRightHand, bool isRoll, int noteLength, float timeToAppear)
		{
			this.midi = midi;
			this.isRightHand = isRightHand;
			this.isRoll = isRoll;
			this.noteLength = noteLength;
			this.timeToAppear = timeToAppear;
			this.objRef = null;
			this.subrectObjRef = null;
		}

		/// <summary>
		/// Hides both markers without destroying them. Both must already exist, so call it only
		/// after appear.
		/// </summary>
		public void hidden()
		{
			this.objRef.gameObject.SetActive(false);
			this.subrectObjRef.gameObject.SetActive(false);
		}

		public void unhidden()
		{
			this.objRef.gameObject.SetActive(true);
			this.subrectObjRef.gameObject.SetActive(true);
		}

		/// <summary>
		/// Creates the circle marker under child 1 of the key's slot, starting 200 units up, and
		/// the sub-rectangle under child 2, starting at zero. It then sets their roll and hand
		/// styling.
		/// </summary>
		public void appear()
		{
			var parent = Parent.GetChild(MIDI_POS[this.midi - MarimbaBar.MIDI_C3]).GetChild(1);

			this.objRef = Instantiate<RawImage>(NotePrefab1);
			this.objRef.transform.SetParent(parent);
			this.objRef.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 200.0f);

			var subrectParent = Parent.GetChild(MIDI_POS[this.midi - MarimbaBar.MIDI_C3]).GetChild(2);

			this.subrectObjRef = Instantiate<RawImage>(NotePrefab2);
			this.subrectObjRef.transform.SetParent(subrectParent);
			this.subrectObjRef.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

			// Roll notes switch on an extra child in each marker.
			if (this.isRoll)
			{
				this.objRef.transform.GetChild(2).gameObject.SetActive(true);
				this.subrectObjRef.transform.GetChild(0).gameObject.SetActive(true);
			}

			// Left-hand notes are white. In right-only mode they are hidden at once, but they
			// still take part in timing.
			if (!this.isRightHand)
			{
				this.objRef.color = COLOR_WHITE_WITH_ALPHA_140;
				this.objRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_WHITE_WITH_ALPHA_140;
				this.objRef.transform.GetChild(1).GetComponent<RawImage>().color = Color.white;
				this.objRef.transform.GetChild(2).GetComponent<RawImage>().color = COLOR_WHITE_WITH_ALPHA_140;
				this.subrectObjRef.color = Color.white;
				this.subrectObjRef.transform.GetChild(0).GetComponent<RawImage>().color = Color.white;

				if (SongNoteBuilder.gamePlayMode == GamePlayMode.PLAY_MODE_RIGHT_ONLY)
				{
					this.hidden();
				}
			}
			else
			{
				// Right-hand notes on offsets 1, 3, 6, 8 and 10 within each twelve-step group
				// counted from MIDI_C3 turn pink. Other right-hand notes keep the prefab's colors.
				// For example, midi MIDI_C3 + 13 gives offset 1 and is pink.
				switch ((midi - MarimbaBar.MIDI_C3) % 12)
				{
					case 1:
					case 3:
					case 6:
					case 8:
					case 10:
						this.objRef.color = COLOR_PINK_WITH_ALPHA_140;
						this.objRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_PINK_WITH_ALPHA_140;
						this.objRef.transform.GetChild(1).GetComponent<RawImage>().color = COLOR_PINK;
						this.objRef.transform.GetChild(2).GetComponent<RawImage>().color = COLOR_PINK_WITH_ALPHA_140;
						this.subrectObjRef.color = COLOR_PINK;
						this.subrectObjRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_PINK;
						break;
				}
			}

			// If an earlier marker already sits on this key, the new circle is created inactive,
			// so each key shows one circle at a time. disappear reveals the next one.
			if (parent.childCount > 1)
			{
				this.objRef.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Removes both markers, first revealing the next queued circle on the same key and
		/// spawning a burst where a visible sub-rectangle was.
		/// </summary>
		public void disappear()
		{
			if (this.objRef.transform.parent.childCount > 1)
			{
				// In right-only mode the next circle is revealed only if its child 1 is green or
				// pink. Those are right-hand colors, so hidden left-hand circles stay hidden.
				if (SongNoteBuilder.gamePlayMode != GamePlayMode.PLAY_MODE_RIGHT_ONLY)
				{
					this.objRef.transform.parent.GetChild(1).gameObject.SetActive(true);
				}
				else
				{
					if (this.objRef.transform.parent.GetChild(1).GetChild(1).GetComponent<RawImage>().color == Color.green ||
						this.objRef.transform.parent.GetChild(1).GetChild(1).GetComponent<RawImage>().color == COLOR_PINK)
					{
						this.objRef.transform.parent.GetChild(1).gameObject.SetActive(true);
					}
				}
			}
			// Destroy takes effect at the end of the frame, so the parent's child count above
			// still includes this marker.
			GameObject.Destroy(this.objRef.gameObject);

			// The burst is placed 2 units nearer the camera on z and takes the sub-rectangle's
			// color. A hidden sub-rectangle gives no burst.
			if (this.subrectObjRef.gameObject.activeInHierarchy)
			{
				var effect = Instantiate(EffectPrefab, this.subrectObjRef.transform.position + new Vector3(0, 0, -2.0f), new Quaternion());
				var main = effect.main;
				main.startColor = this.subrectObjRef.color;
			}
			GameObject.Destroy(this.subrectObjRef.gameObject);
		}

		/// <summary>
		/// per is the fraction of TIME_TO_ACTIVE since the note appeared. The circle scales from
		/// 0.3 to 0.9, and the sub-rectangle slides from 0 to -550. For example, per 0.5 gives
		/// scale 0.6 and y -275.
		/// </summary>
		public void scale(float per)
		{
			// Once per reaches 1 it is clamped, and the circle's inner image goes fully opaque.
			// setTransposeTone later checks that alpha of 1 to know the note is due.
			if (per >= 1.0f)
			{
				per = 1.0f;
				Color color = this.objRef.transform.GetChild(0).GetComponent<RawImage>().color;
				color.a = 1.0f;
				this.objRef.transform.GetChild(0).GetComponent<RawImage>().color = color;
				this.objRef.transform.GetChild(1).gameObject.SetActive(true);
				this.objRef.transform.GetChild(2).GetComponent<RawImage>().color = color;
			}

			float scaleValue = 0.3f + 0.6f * per;
			this.objRef.transform.GetChild(0).GetComponent<RectTransform>().localScale = new Vector3(scaleValue, scaleValue, 1.0f);
			this.subrectObjRef.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -550.0f * per);
		}
	};

	public RawImage SongNotePrefab1;
	public RawImage SongNotePrefab2;
	public ParticleSystem BlastEffectPrefab;

	/// <summary>
	/// Seconds of song time between a chord appearing and becoming due.
	/// </summary>
	private const float TIME_TO_ACTIVE = 2.0f;

	/// <summary>
	/// Static, so the nested marker class and any other instance read the same modes.
	/// </summary>
	public static SongNoteBuilder.GameViewMode gameViewMode;
	public static SongNoteBuilder.GamePlayMode gamePlayMode;

	private GameObject marimbaCanvas;
	private GameObject uiCanvas;
	private GameObject panelMenu;
	private GameObject panelPlayMode;
	private GameObject panelGeneral;
	private GameObject panelRecordConsole;

	/// <summary>
	/// Chords in ascending time order. Index 0 is the current chord that taps, scrolling and the
	/// highlight rectangles act on.
	/// </summary>
	private List<List<SongNoteType>> songNoteList = new List<List<SongNoteType>>();
	private TempoMap midiTempo;
	private List<Note> noteList;

	private bool isTimerStart;
	/// <summary>
	/// Song time in seconds, advanced by real time times builderSpeed. For example, at speed 1.5
	/// one real second adds 1.5.
	/// </summary>
	private float builderTimer;
	private float builderSpeed;
	/// <summary>
	/// Offset added to every note number in startSong and applied to live notes by
	/// setTransposeTone. prepareSong resets it to 0.
	/// </summary>
	private int transpose;

	// Start is called before the first frame update
	void Start()
	{
		// The panels are found by fixed child indices under UICanvas, so changing that hierarchy's
		// order breaks chooseViewMode.
		this.marimbaCanvas = GameObject.Find("MarimbaCanvas");
		this.uiCanvas = GameObject.Find("UICanvas");
		this.panelMenu = this.uiCanvas.transform.GetChild(17).gameObject;
		this.panelPlayMode = this.uiCanvas.transform.GetChild(18).gameObject;
		this.panelGeneral = this.uiCanvas.transform.GetChild(19).gameObject;
		this.panelRecordConsole = this.uiCanvas.transform.GetChild(20).gameObject;

		SongNoteType.NotePrefab1 = this.SongNotePrefab1;
		SongNoteType.NotePrefab2 = this.SongNotePrefab2;
		SongNoteType.EffectPrefab = this.BlastEffectPrefab;
		SongNoteType.Parent = this.marimbaCanvas.transform.GetChild(1).GetChild(0).GetChild(0);

		// The clock stays stopped until startSong. The default modes are circle view with right
		// hand plus automatic left-hand marimba.
		this.stopTimer();
		this.builderSpeed = 1.0f;

		SongNoteBuilder.gameViewMode = GameViewMode.VIEW_MODE_CIRCLE;
		SongNoteBuilder.gamePlayMode = GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA;
	}

	// Update is called once per frame
	void Update()
	{
		// Every frame the mini-bar highlights are cleared and redrawn for the current chord, so
		// they follow taps and removals without extra bookkeeping.
		for (int i = 0; i < Main.MiniMarimbaBars.Length; i++)
		{
			Main.MiniMarimbaBars[i].disableSongRect();
		}

		if (this.songNoteList.Count > 0)
		{
			for (int i = 0; i < this.songNoteList[0].Count; i++)
			{
				this.enableMiniSongRect(this.songNoteList[0][i]);
			}
		}

		if (this.isTimerStart)
		{
			this.builderTimer += Time.deltaTime * builderSpeed;

			// Once every chord has been removed, the song ends after a one-second delay.
			if (this.songNoteList.Count == 0)
			{
				this.stopTimer();
				StartCoroutine(this.finishSong());
				return;
			}

			for (int i = 0; i < this.songNoteList.Count; i++)
			{
				// Chords are in time order, so the first chord not yet due to appear ends the scan
				// (the else branch below).
				if (this.builderTimer >= this.songNoteList[i][0].timeToAppear)
				{
					// The markers are created on the first frame the chord's time is reached. The
					// null check stops them being created again on later frames.
					if (this.songNoteList[i][0].objRef == null)
					{
						for (int j = 0; j < this.songNoteList[i].Count; j++)
						{
							this.songNoteList[i][j].appear();
						}
					}

					for (int j = 0; j < this.songNoteList[i].Count; j++)
					{
						this.songNoteList[i][j].scale((this.builderTimer - this.songNoteList[i][j].timeToAppear) / SongNoteBuilder.TIME_TO_ACTIVE);
					}

					// Due means TIME_TO_ACTIVE seconds after appearing.
					if (this.songNoteList[i][0].timeToAppear + SongNoteBuilder.TIME_TO_ACTIVE <= this.builderTimer)
					{
						switch (SongNoteBuilder.gamePlayMode)
						{
							// FULL mode shows the rectangles for the current chord and pauses the
							// clock. tapNote removes the notes and resumes it.
							case SongNoteBuilder.GamePlayMode.PLAY_MODE_FULL:
								{
									if (SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_RECT ||
										SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT)
									{
										if (i == 0)
										{
											for (int j = 0; j < this.songNoteList[i].Count; j++)
											{
												if (SongNoteBuilder.gamePlayMode != SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY ||
													this.songNoteList[i][j].isRightHand)
												{
													this.enableSongRect(this.songNoteList[i][j]);
												}
											}
										}
									}

									this.stopTimer();
								}
								break;

							case SongNoteBuilder.GamePlayMode.PLAY_MODE_REAL_TIME:
							case SongNoteBuilder.GamePlayMode.PLAY_MODE_AUTO:
								{
									// Real-time and auto modes give a further 0.4 seconds before
									// clearing a due chord. Until then the current chord's
									// rectangles are shown.
									if (this.songNoteList[i][0].timeToAppear + SongNoteBuilder.TIME_TO_ACTIVE + 0.4 <= this.builderTimer)
									{
										for (int j = 0; j < this.songNoteList[i].Count; j++)
										{
											// Only AUTO sounds the notes itself, choosing roll or
											// single stroke and hand from each note's flags.
											// REAL_TIME just clears them.
											if (SongNoteBuilder.gamePlayMode == SongNoteBuilder.GamePlayMode.PLAY_MODE_AUTO)
											{
												if (this.songNoteList[i][j].isRoll)
												{
													if (this.songNoteList[i][j].isRightHand)
													{
														Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playRoll();
													}
													else
													{
														Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playRollLeftHand();
													}
												}
												else
												{
													if (this.songNoteList[i][j].isRightHand)
													{
														Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playYarn();
													}
													else
													{
														Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playYarnLeftHand();
													}
												}
											}

											this.songNoteList[i][j].disappear();
											this.disableSongRect(this.songNoteList[i][j]);
										}
										this.songNoteList[i].Clear();
										this.songNoteList.RemoveAt(i);
									}
									else
									{
										if (SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_RECT ||
											SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT)
										{
											if (i == 0)
											{
												for (int j = 0; j < this.songNoteList[i].Count; j++)
												{
													if (SongNoteBuilder.gamePlayMode != SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY ||
														this.songNoteList[i][j].isRightHand)
													{
														this.enableSongRect(this.songNoteList[i][j]);
													}
												}
											}
										}
									}
								}
								break;

							case SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA:
							case SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO:
							case SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY:
								{
									// A chord with any right-hand note waits for the player: its
									// rectangles are shown and the clock stops. A chord with only
									// left-hand notes is played (marimba or piano, or silently in
									// right-only) and cleared without stopping.
									if (this.haveRightHand(this.songNoteList[i]))
									{
										if (SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_RECT ||
											SongNoteBuilder.gameViewMode == SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT)
										{
											if (i == 0)
											{
												for (int j = 0; j < this.songNoteList[i].Count; j++)
												{
													if (SongNoteBuilder.gamePlayMode != SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY ||
														this.songNoteList[i][j].isRightHand)
													{
														this.enableSongRect(this.songNoteList[i][j]);
													}
												}
											}
										}
										this.stopTimer();
									}
									else
									{
										for (int j = 0; j < this.songNoteList[i].Count; j++)
										{
											if (SongNoteBuilder.gamePlayMode == SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA)
											{
												if (this.songNoteList[i][j].isRoll)
												{
													Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playRollLeftHand();
												}
												else
												{
													Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playYarnLeftHand();
												}
											}
											else if (SongNoteBuilder.gamePlayMode == SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO)
											{
												Main.MarimbaBars[this.songNoteList[i][j].midi - MarimbaBar.MIDI_C3].playPiano();
											}

											this.songNoteList[i][j].disappear();
										}
										this.songNoteList[i].Clear();
										this.songNoteList.RemoveAt(i);
									}
								}
								break;
						}
					}
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Loads the MIDI bytes stored as the TextAsset "Song/&lt;index&gt;" under Resources. A missing
	/// asset makes Resources.Load return null, so the next line would throw.
	/// </summary>
	public bool prepareSong(int songIndex, out int midiMin, out int midiMax)
	{
		TextAsset txtAsset = Resources.Load<TextAsset>("Song/" + songIndex);
		Stream stream = new MemoryStream(txtAsset.bytes);
		return this.prepareSong(stream, out midiMin, out midiMax);
	}

	/// <summary>
	/// Parses the MIDI file and stores its tempo map and notes. It reports the lowest and highest
	/// note numbers within MIDI_C3..MIDI_F6 and returns false with both set to 0 when the file has
	/// no notes. Any earlier chords are dropped and transpose is reset, but the chords are only
	/// built in startSong.
	/// </summary>
	public bool prepareSong(Stream songStream, out int midiMin, out int midiMax)
	{
		var midiFile = MidiFile.Read(songStream);

		this.midiTempo = midiFile.GetTempoMap();
		var notes = midiFile.GetNotes();
		this.noteList = (List<Note>)notes;

		this.transpose = 0;
		this.songNoteList.Clear();
		if (this.noteList.Count > 0)
		{
			// Min and max start from the first note inside 48..89 (the first note if none is).
			midiMin = this.noteList.Find(n => n.NoteNumber >= MarimbaBar.MIDI_C3 && n.NoteNumber <= MarimbaBar.MIDI_F6)?.NoteNumber ?? this.noteList[0].NoteNumber;
			midiMax = midiMin;

			// Because the first in-range note seeds both bounds, the else-if is enough. A note
			// can't be above the maximum and below the minimum at once.
			for (int i = 1; i < this.noteList.Count; i++)
			{
				int midi = this.noteList[i].NoteNumber;

				if (midi >= MarimbaBar.MIDI_C3 && midi <= MarimbaBar.MIDI_F6)
				{
					if (midi > midiMax)
					{
						midiMax = midi;
					}
					else if (midi < midiMin)
					{
						midiMin = midi;
					}
				}
			}

			this.stopTimer();

			return true;
		}

		midiMin = 0;
		midiMax = 0;

		return false;
	}

	/// <summary>
	/// Builds the chord list from the notes read by prepareSong, marks right-hand notes, lights the
	/// first chord, scrolls to it and starts the clock from zero.
	/// </summary>
	public void startSong()
	{
		this.stopTimer();

		// The time division's ticks per quarter note set the roll threshold below.
		int ppq = this.midiTempo.TimeDivision.ToInt16();

		long lastNoteTime = -1;
		long lastNoteRealTimeMicroseconds = -1;
		List<SongNoteType> list = new List<SongNoteType>();

		for (int i = 0; i < this.noteList.Count; i++)
		{
			if (noteList[i].NoteNumber >= MarimbaBar.MIDI_C3 && noteList[i].NoteNumber <= MarimbaBar.MIDI_F6)
			{
				// A new chord starts when a note's tick is later than the previous chord's. Notes
				// at the same tick join the current chord, so this relies on noteList being in
				// ascending time order.
				if (noteList[i].Time > lastNoteTime)
				{
					list = new List<SongNoteType>();
					this.songNoteList.Add(list);
					lastNoteTime = noteList[i].Time;

					// Every note in a chord gets the chord's start time, converted through the
					// tempo map to seconds.
					lastNoteRealTimeMicroseconds = noteList[i].TimeAs<MetricTimeSpan>(this.midiTempo).TotalMicroseconds;
				}

				bool isNotePushed = true;
				for (int j = 0; j < list.Count; j++)
				{
					// Two notes of the same pitch in one chord merge into one. If one is on
					// channel 0 and the other isn't, the merged note counts as right hand.
					if (list[j].midi == noteList[i].NoteNumber + this.transpose)
					{
						if (list[j].isRightHand != (noteList[i].Channel == 0))
						{
							list[j].isRightHand = true;
						}
						isNotePushed = false;
						break;
					}
				}

				if (isNotePushed)
				{
					// Channel 0 means right hand. A note lasting at least 1.75 quarter notes is a
					// roll: with 480 ticks per quarter, 840 ticks or more.
					list.Add(
						new SongNoteType(
							noteList[i].NoteNumber + this.transpose,
							noteList[i].Channel == 0,
							noteList[i].Length >= ppq * 1.75,
							0,
							lastNoteRealTimeMicroseconds / 1000000.0f
						)
					);
				}
			}
		}

		// Each chord keeps the right-hand flag on at most its two highest right-hand notes. For
		// right-hand pitches 60, 64, 67 in that order: 60 becomes first, then 64 becomes first
		// with 60 second, then 67 becomes first and 64 second, which demotes 60.
		for (int i = 0; i < this.songNoteList.Count; i++)
		{
			int firstMidi = -1;
			int secondMidi = -1;
			int firstIndex = -1;
			int secondIndex = -1;

			List<int> removeList = new List<int>();
			for (int j = 0; j < this.songNoteList[i].Count; j++)
			{
				if (this.songNoteList[i][j].isRightHand)
				{
					if (this.songNoteList[i][j].midi > firstMidi)
					{
						//remove right hand flag due to overlapping
						if (secondIndex != -1)
						{
							removeList.Add(secondIndex);
						}
						secondMidi = firstMidi;
						secondIndex = firstIndex;
						firstMidi = this.songNoteList[i][j].midi;
						firstIndex = j;
					}
					else if (this.songNoteList[i][j].midi > secondMidi)
					{
						//remove right hand flag due to overlapping
						if (secondIndex != -1)
						{
							removeList.Add(secondIndex);
						}
						secondMidi = this.songNoteList[i][j].midi;
						secondIndex = j;
					}
					else
					{
						// Lower than both of the top two, so it loses its right-hand flag.
						removeList.Add(j);
					}
				}
			}

			// Flags are cleared after the scan so that indexes collected in removeList stay valid
			// while the chord is still being read.
			for (int j = 0; j < removeList.Count; j++)
			{
				this.songNoteList[i][removeList[j]].isRightHand = false;
			}
		}

		for (int i = 0; i < Main.MiniMarimbaBars.Length; i++)
		{
			Main.MiniMarimbaBars[i].disableSongRect();
		}

		if (this.songNoteList.Count > 0)
		{
			for (int i = 0; i < this.songNoteList[0].Count; i++)
			{
				this.enableMiniSongRect(this.songNoteList[0][i]);
			}
		}

		this.builderTimer = 0.0f;

		this.scrollMarimba();
		this.startTimer();
	}

	/// <summary>
	/// Stops the clock and destroys the markers of every chord that has appeared, then empties the
	/// list and the mini-bar highlights. Chords never shown have no markers and are just dropped.
	/// </summary>
	public void stopSong()
	{
		this.stopTimer();

		for (int i = 0; i < this.songNoteList.Count; i++)
		{
			for (int j = 0; j < this.songNoteList[i].Count; j++)
			{
				if (this.songNoteList[i][j].objRef != null)
				{
					this.songNoteList[i][j].disappear();
					this.disableSongRect(this.songNoteList[i][j]);
				}
			}
			this.songNoteList[i].Clear();
		}
		this.songNoteList.Clear();

		for (int i = 0; i < Main.MiniMarimbaBars.Length; i++)
		{
			Main.MiniMarimbaBars[i].disableSongRect();
		}
	}

	/// <summary>
	/// Waits one second of scaled game time and then runs Main's stop-button handler on the same
	/// GameObject.
	/// </summary>
	private IEnumerator finishSong()
	{
		yield return new WaitForSeconds(1.0f);
		this.GetComponent<Main>()._on_ButtonStop_pressed();
		yield return null;
	}

	/// <summary>
	/// Shifts every pending note by the change in transpose. For example, going from 0 to 2 moves
	/// midi 60 to 62. Markers already on screen are moved to the new key's containers and
	/// recolored. Every shifted note must stay inside MIDI_POS and the bar arrays.
	/// </summary>
	public void setTransposeTone(int transposeValue)
	{
		if (this.transpose != transposeValue)
		{
			//change value in song note list
			if (this.songNoteList.Count > 0)
			{
				for (int i = 0; i < this.songNoteList.Count; i++)
				{
					for (int j = 0; j < this.songNoteList[i].Count; j++)
					{
						var note = this.songNoteList[i][j];
						note.midi += transposeValue - this.transpose;

						if (note.objRef != null)
						{
							//change in the circle object
							note.objRef.transform.SetParent(SongNoteType.Parent.GetChild(MIDI_POS[note.midi - MarimbaBar.MIDI_C3]).GetChild(1), false);

							//change in the subrect object
							note.subrectObjRef.transform.SetParent(SongNoteType.Parent.GetChild(MIDI_POS[note.midi - MarimbaBar.MIDI_C3]).GetChild(2), false);

							// Right-hand notes are recolored for their new offset, pink or green,
							// keeping full opacity if the note had already become due. Left-hand
							// notes stay white.
							if (note.isRightHand)
							{
								switch ((note.midi - MarimbaBar.MIDI_C3) % 12)
								{
									case 1:
									case 3:
									case 6:
									case 8:
									case 10:
										note.objRef.color = COLOR_PINK_WITH_ALPHA_140;
										if (note.objRef.transform.GetChild(0).GetComponent<RawImage>().color.a == 1.0f)
										{
											note.objRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_PINK;
											note.objRef.transform.GetChild(2).GetComponent<RawImage>().color = COLOR_PINK;
										}
										else
										{
											note.objRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_PINK_WITH_ALPHA_140;
											note.objRef.transform.GetChild(2).GetComponent<RawImage>().color = COLOR_PINK_WITH_ALPHA_140;
										}
										note.objRef.transform.GetChild(1).GetComponent<RawImage>().color = COLOR_PINK;
										note.subrectObjRef.color = COLOR_PINK;
										note.subrectObjRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_PINK;
										break;

									default:
										note.objRef.color = COLOR_GREEN_WITH_ALPHA_140;
										if (note.objRef.transform.GetChild(0).GetComponent<RawImage>().color.a == 1.0f)
										{
											note.objRef.transform.GetChild(0).GetComponent<RawImage>().color = Color.green;
											note.objRef.transform.GetChild(2).GetComponent<RawImage>().color = Color.green;
										}
										else
										{
											note.objRef.transform.GetChild(0).GetComponent<RawImage>().color = COLOR_GREEN_WITH_ALPHA_140;
											note.objRef.transform.GetChild(2).GetComponent<RawImage>().color = COLOR_GREEN_WITH_ALPHA_140;
										}
										note.objRef.transform.GetChild(1).GetComponent<RawImage>().color = Color.green;
										note.subrectObjRef.color = Color.green;
										note.subrectObjRef.transform.GetChild(0).GetComponent<RawImage>().color = Color.green;
										break;
								}
							}
						}
					}
				}

				// Rectangles are redrawn for the current chord at its new pitches.
				if (SongNoteBuilder.gameViewMode == GameViewMode.VIEW_MODE_RECT ||
					SongNoteBuilder.gameViewMode == GameViewMode.VIEW_MODE_SUBRECT_AND_RECT)
				{
					for (int i = 0; i < Main.MiniMarimbaBars.Length; i++)
					{
						Main.MarimbaBars[i].disableSongRect();
					}

					for (int i = 0; i < this.songNoteList[0].Count; i++)
					{
						if (SongNoteBuilder.gamePlayMode != SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY ||
							this.songNoteList[0][i].isRightHand)
						{
							this.enableSongRect(this.songNoteList[0][i]);
						}
					}
				}
			}
		}

		// Stored even with no chords loaded, so the next startSong builds with it.
		this.transpose = transposeValue;
	}

	/// <summary>
	/// Handles a tap on one key. The first matching note of the current chord with a marker is
	/// removed, if the mode allows it. The chord then advances if it is finished, and the view
	/// scrolls.
	/// </summary>
	public void tapNote(int midi)
	{
		if (SongNoteBuilder.gamePlayMode == GamePlayMode.PLAY_MODE_AUTO)
			return;

		if (this.songNoteList.Count > 0)
		{
			// Count before the tap, used below to tell whether this tap removed a note.
			int noteCount = this.songNoteList[0].Count;
			for (int i = 0; i < this.songNoteList[0].Count; i++)
			{
				// Only the current chord can be tapped, once its markers have appeared. A tap on a
				// pitch that is not in it has no effect on the notes.
				if (this.songNoteList[0][i].midi == midi && this.songNoteList[0][i].objRef != null)
				{
					if (SongNoteBuilder.gamePlayMode == GamePlayMode.PLAY_MODE_FULL ||
						SongNoteBuilder.gamePlayMode == GamePlayMode.PLAY_MODE_REAL_TIME)
					{
						this.songNoteList[0][i].disappear();
						this.disableSongRect(this.songNoteList[0][i]);
						this.songNoteList[0].RemoveAt(i);
						break;
					}
					else
					{
						// In the right-hand modes a tap on a left-hand note removes nothing.
						if (!this.songNoteList[0][i].isRightHand)
						{
							break;
						}
						else
						{
							this.songNoteList[0][i].disappear();
							this.disableSongRect(this.songNoteList[0][i]);
							this.songNoteList[0].RemoveAt(i);
						}
					}
					break;
				}
			}

			switch (SongNoteBuilder.gamePlayMode)
			{
				case SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA:
				case SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO:
				case SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY:
					{
						//auto play left hand after tap right hand as per timing
						if (this.songNoteList[0].Count < noteCount && !this.haveRightHand(this.songNoteList[0]))
						{
							for (int j = 0; j < this.songNoteList[0].Count; j++)
							{
								if (SongNoteBuilder.gamePlayMode == SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA)
								{
									if (this.songNoteList[0][j].isRoll)
									{
										Main.MarimbaBars[this.songNoteList[0][j].midi - MarimbaBar.MIDI_C3].playRollLeftHand();
									}
									else
									{
										Main.MarimbaBars[this.songNoteList[0][j].midi - MarimbaBar.MIDI_C3].playYarnLeftHand();
									}
								}
								else if (SongNoteBuilder.gamePlayMode == SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO)
								{
									Main.MarimbaBars[this.songNoteList[0][j].midi - MarimbaBar.MIDI_C3].playPiano();
								}

								this.songNoteList[0][j].disappear();
								this.disableSongRect(this.songNoteList[0][j]);
							}
							this.songNoteList[0].Clear();
							this.songNoteList.RemoveAt(0);

							if (this.songNoteList.Count > 0)
							{
								this.startTimer();
							}
							else
							{
								this.stopTimer();
								StartCoroutine(this.finishSong());
							}
						}
					}
					break;

				// In full mode the clock resumes only once every note of the chord has been
				// tapped.
				case SongNoteBuilder.GamePlayMode.PLAY_MODE_FULL:
					{
						if (this.songNoteList[0].Count == 0)
						{
							this.songNoteList.RemoveAt(0);

							if (this.songNoteList.Count > 0)
							{
								this.startTimer();
							}
							else
							{
								this.stopTimer();
								StartCoroutine(this.finishSong());
							}
						}
					}
					break;

				case SongNoteBuilder.GamePlayMode.PLAY_MODE_REAL_TIME:
					{
						// Real-time mode keeps the clock running whether or not the chord is
						// finished.
						if (this.songNoteList[0].Count == 0)
						{
							this.songNoteList.RemoveAt(0);
						}

						if (this.songNoteList.Count > 0)
						{
							this.startTimer();
						}
						else
						{
							this.stopTimer();
							StartCoroutine(this.finishSong());
						}
					}
					break;
			}

			this.scrollMarimba();
		}
	}

	/// <summary>
	/// True when the mini bar for this note lies wholly inside the visible part of the scroll area.
	/// For example, width 2000 with size 0.5 gives a 1000-wide window. At value 0.2 it starts at
	/// 0.2 * (2000 - 1000) = 200, covering 200 to 1200.
	/// </summary>
	private bool isMidiInScrollBar(int midi)
	{
		float barPosX = Main.MiniMarimbaBars[midi - MarimbaBar.MIDI_C3].GetComponent<RectTransform>().anchoredPosition.x;
		float scrollWidth = this.uiCanvas.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
		float scrollBarSize = this.uiCanvas.transform.GetChild(0).GetComponent<Scrollbar>().size * scrollWidth;
		float scrollBarPos = this.uiCanvas.transform.GetChild(0).GetComponent<Scrollbar>().value * (scrollWidth - scrollBarSize);

		if (barPosX >= scrollBarPos && barPosX + MiniMarimbaBar.BarWidth <= scrollBarPos + scrollBarSize)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Scrolls so the visible window ends one bar width past the bar's right edge, clamped at 0.
	/// With a 1000 window, bar x 1500 and bar width 50: position 1500 + 100 - 1000 = 600, value 600
	/// / 1000 = 0.6.
	/// </summary>
	private void scrollToMidi(int midi)
	{
		float scrollWidth = this.uiCanvas.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x;
		float scrollBarSize = this.uiCanvas.transform.GetChild(0).GetComponent<Scrollbar>().size * scrollWidth;
		float scrollBarPos = Mathf.Max(Main.MiniMarimbaBars[midi - MarimbaBar.MIDI_C3].GetComponent<RectTransform>().anchoredPosition.x + 2 * MiniMarimbaBar.BarWidth - scrollBarSize, 0.0f);

		// When the content fits inside the window there is nothing to scroll, and this guard also
		// prevents dividing by zero.
		if (scrollWidth - scrollBarSize > 0)
		{
			this.uiCanvas.transform.GetChild(0).GetComponent<Scrollbar>().value = scrollBarPos / (scrollWidth - scrollBarSize);
		}
	}

	/// <summary>
	/// Keeps the current chord's highest note visible. Real-time and auto modes never scroll. The
	/// right-hand modes scroll only when that highest note is right hand.
	/// </summary>
	private void scrollMarimba()
	{
		if (SongNoteBuilder.gamePlayMode == GamePlayMode.PLAY_MODE_REAL_TIME ||
			SongNoteBuilder.gamePlayMode == GamePlayMode.PLAY_MODE_AUTO)
			return;

		if (this.songNoteList.Count > 0 && this.songNoteList[0].Count > 0)
		{
			int maxMidi = this.songNoteList[0][0].midi;
			bool maxMidiRightHand = this.songNoteList[0][0].isRightHand;

			for (int i = 1; i < this.songNoteList[0].Count; i++)
			{
				if (this.songNoteList[0][i].midi > maxMidi)
				{
					maxMidi = this.songNoteList[0][i].midi;
					maxMidiRightHand = this.songNoteList[0][i].isRightHand;
				}
			}

			if (!isMidiInScrollBar(maxMidi))
			{
				switch (SongNoteBuilder.gamePlayMode)
				{
					case GamePlayMode.PLAY_MODE_FULL:
						{
							this.scrollToMidi(maxMidi);
						}
						break;

					case GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_MARIMBA:
					case GamePlayMode.PLAY_MODE_RIGHT_AND_AUTO_LEFT_PIANO:
					case GamePlayMode.PLAY_MODE_RIGHT_ONLY:
						{
							if (maxMidiRightHand)
							{
								this.scrollToMidi(maxMidi);
							}
						}
						break;

					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Switches view mode. Moving between the circle/rect pair and the two sub-rectangle modes
	/// shifts the marimba 200 units and the UI canvas 352 units. The panels get the opposite 352 so
	/// they stay in place on screen.
	/// </summary>
	public void chooseViewMode(SongNoteBuilder.GameViewMode viewMode)
	{
		if (SongNoteBuilder.gameViewMode != viewMode)
		{
			// Within the same pair no layout shift is needed, so the switch only applies the bar
			// toggles below.
			switch (SongNoteBuilder.gameViewMode)
			{
				case SongNoteBuilder.GameViewMode.VIEW_MODE_CIRCLE:
				case SongNoteBuilder.GameViewMode.VIEW_MODE_RECT:
					{
						if (viewMode == GameViewMode.VIEW_MODE_SUBRECT ||
							viewMode == GameViewMode.VIEW_MODE_SUBRECT_AND_RECT)
						{
							this.marimbaCanvas.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 200.0f);
							this.uiCanvas.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 352.0f);
							this.panelMenu.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 352.0f);
							this.panelPlayMode.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 352.0f);
							this.panelGeneral.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 352.0f);
							this.panelRecordConsole.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 352.0f);
						}
					}
					break;

				case SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT:
				case SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT:
					{
						if (SongNoteBuilder.GameViewMode.VIEW_MODE_CIRCLE == viewMode ||
							SongNoteBuilder.GameViewMode.VIEW_MODE_RECT == viewMode)
						{
							this.marimbaCanvas.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 200.0f);
							this.uiCanvas.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 352.0f);
							this.panelMenu.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 352.0f);
							this.panelPlayMode.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 352.0f);
							this.panelGeneral.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 352.0f);
							this.panelRecordConsole.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, 352.0f);
						}
					}
					break;
			}
			SongNoteBuilder.gameViewMode = viewMode;

			switch (SongNoteBuilder.gameViewMode)
			{
				case SongNoteBuilder.GameViewMode.VIEW_MODE_CIRCLE:
					{
						for (int i = 0; i < Main.MarimbaBars.Length; i++)
						{
							Main.MarimbaBars[i].disableSongRect();
							Main.MarimbaBars[i].enableSongCircle();
							Main.MarimbaBars[i].disableSongSubRect();
						}
					}
					break;

				case SongNoteBuilder.GameViewMode.VIEW_MODE_RECT:
				case SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT_AND_RECT:
					{
						// Rectangles are shown only if the current chord is already due, matching
						// what Update would have drawn.
						if (this.songNoteList.Count > 0 && songNoteList[0][0].timeToAppear + SongNoteBuilder.TIME_TO_ACTIVE <= this.builderTimer)
						{
							for (int j = 0; j < this.songNoteList[0].Count; j++)
							{
								if (SongNoteBuilder.gamePlayMode != SongNoteBuilder.GamePlayMode.PLAY_MODE_RIGHT_ONLY ||
									this.songNoteList[0][j].isRightHand)
								{
									this.enableSongRect(this.songNoteList[0][j]);
								}
							}
						}
						for (int i = 0; i < Main.MarimbaBars.Length; i++)
						{
							Main.MarimbaBars[i].disableSongCircle();
							if (gameViewMode == GameViewMode.VIEW_MODE_RECT)
							{
								Main.MarimbaBars[i].disableSongSubRect();
							}
							else
							{
								Main.MarimbaBars[i].enableSongSubRect();
							}
						}
					}
					break;

				case SongNoteBuilder.GameViewMode.VIEW_MODE_SUBRECT:
					{
						for (int i = 0; i < Main.MarimbaBars.Length; i++)
						{
							Main.MarimbaBars[i].disableSongRect();
							Main.MarimbaBars[i].disableSongCircle();
							Main.MarimbaBars[i].enableSongSubRect();
						}
					}
					break;
			}
			this.GetComponent<Main>().BannerInState();
		}
	}

	/// <summary>
	/// Switches play mode and fixes up markers already on screen. Entering right-only hides
	/// left-hand markers, leaving it shows them again, and the real-time and auto modes restart a
	/// paused clock.
	/// </summary>
	public void choosePlayMode(SongNoteBuilder.GamePlayMode playMode)
	{
		if (GamePlayMode.PLAY_MODE_RIGHT_ONLY == playMode)
		{
			// hide all the left hand notes and clear some condition
			if (gamePlayMode != playMode)
			{
				bool isHidingDone = false;
				// Chords appear in time order, so the first note without a marker means no later
				// chord has appeared and the hiding can stop.
				for (int i = 0; i < this.songNoteList.Count && !isHidingDone; i++)
				{
					for (int j = 0; j < this.songNoteList[i].Count; j++)
					{
						if (this.songNoteList[i][j].objRef != null)
						{
							if (!this.songNoteList[i][j].isRightHand)
							{
								this.songNoteList[i][j].hidden();

								//for the first song note, remove the rect as well for left hand
								if (i == 0)
								{
									this.disableSongRect(this.songNoteList[i][j]);
								}
							}
						}
						else
						{
							isHidingDone = true;
							break;
						}
					}
				}
			}
		}
		else
		{
			// unhide all the left hand notes
			if (gamePlayMode == GamePlayMode.PLAY_MODE_RIGHT_ONLY)
			{
				// On each bar, only the first circle is shown again, because later circles wait to
				// be revealed by disappear. Every sub-rectangle is shown.
				for (int i = 0; i < Main.MarimbaBars.Length; i++)
				{
					var circleNotes = Main.MarimbaBars[i].transform.GetChild(1);
					var subrectNotes = Main.MarimbaBars[i].transform.GetChild(2);

					if (circleNotes.childCount > 0)
					{
						circleNotes.GetChild(0).gameObject.SetActive(true);
					}

					for (int j = 0; j < subrectNotes.childCount; j++)
					{
						subrectNotes.GetChild(j).gameObject.SetActive(true);
					}
				}

				if (SongNoteBuilder.gameViewMode == GameViewMode.VIEW_MODE_RECT ||
					SongNoteBuilder.gameViewMode == GameViewMode.VIEW_MODE_SUBRECT_AND_RECT)
				{
					// A stopped clock means a chord is waiting for taps, so its rectangles come
					// back for every note, left hand included.
					if (!isTimerStart)
					{
						if (this.songNoteList.Count > 0)
						{
							for (int j = 0; j < this.songNoteList[0].Count; j++)
							{
								this.enableSongRect(this.songNoteList[0][j]);
							}
						}
					}
				}
			}
		}
		gamePlayMode = playMode;

		if (gamePlayMode == GamePlayMode.PLAY_MODE_REAL_TIME ||
			gamePlayMode == GamePlayMode.PLAY_MODE_AUTO)
		{
			// Real-time and auto modes always run the song's timer, even if a tap mode had paused it.
			if (this.songNoteList.Count > 0)
				this.startTimer();
		}
	}

	/// <summary>
	/// Multiplies the song clock's rate in Update. Marker growth and due times follow it, but
	/// real-time delays such as finishSong's do not.
	/// </summary>
	public void setSpeed(float speed)
	{
		this.builderSpeed = speed;
	}

	private void startTimer()
	{
		this.isTimerStart = true;
	}

	private void stopTimer()
	{
		this.isTimerStart = false;
	}

	private bool haveRightHand(List<SongNoteType> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].isRightHand)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lights the bar rectangle with the same colors as the markers: right hand pink on offsets 1,
	/// 3, 6, 8, 10 and green otherwise, left hand white. A roll overlay is shown in white for the
	/// right hand or black for the left, and cleared for non-roll notes.
	/// </summary>
	private void enableSongRect(SongNoteType note)
	{
		if (note.isRightHand)
		{
			switch ((note.midi - MarimbaBar.MIDI_C3) % 12)
			{
				case 1:
				case 3:
				case 6:
				case 8:
				case 10:
					Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRect(COLOR_PINK);
					break;

				default:
					Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRect(Color.green);
					break;
			}
		}
		else
		{
			Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRect(Color.white);
		}

		if (note.isRoll)
		{
			if (note.isRightHand)
			{
				Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRoll(Color.white);
			}
			else
			{
				Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRoll(Color.black);
			}
		}
		else
		{
			Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].disableSongRoll();
		}
	}

	/// <summary>
	/// Clears both the rectangle and the roll overlay, undoing enableSongRect.
	/// </summary>
	private void disableSongRect(SongNoteType note)
	{
		Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].disableSongRect();
		Main.MarimbaBars[note.midi - MarimbaBar.MIDI_C3].disableSongRoll();
	}

	/// <summary>
	/// Same color rule as enableSongRect, applied to the mini bars and without a roll overlay.
	/// Update clears these every frame and redraws them.
	/// </summary>
	private void enableMiniSongRect(SongNoteType note)
	{
		if (note.isRightHand)
		{
			switch ((note.midi - MarimbaBar.MIDI_C3) % 12)
			{
				case 1:
				case 3:
				case 6:
				case 8:
				case 10:
					Main.MiniMarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRect(COLOR_PINK);
					break;

				default:
					Main.MiniMarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRect(Color.green);
					break;
			}
		}
		else
		{
			Main.MiniMarimbaBars[note.midi - MarimbaBar.MIDI_C3].enableSongRect(Color.white);
		}
	}
}

/*
 * Renders one marimba key as a UI bar and plays its tones when a pointer enters it. init must run
 * first, once Midi is set: it caches the child objects and audio sources, loads the clips for the
 * note, and then calls updateView. updateView places and sizes the bar from Midi and from the
 * shared static width and spacing, so it can be called again after those statics change.
 * OnPointerEnter counts quick repeated entries to choose between a single strike, a repeat strike
 * and a roll. Update ends the tap animation once the strike sounds stop. The enable/disable
 * methods show or hide child overlays for song guidance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MarimbaBar : MonoBehaviour, IPointerEnterHandler
{
    // Midi note names convert
    // Not using enum to make string name
    private static readonly string[] MIDI_NAMES 
        = new string[] { "C3", "C3#", "D3", "D3#", "E3", "F3", "F3#", "G3", "G3#", "A3", "A3#", "B3",
            "C4", "C4#", "D4", "D4#", "E4", "F4", "F4#", "G4", "G4#", "A4", "A4#", "B4", "C5",
            "C5#", "D5", "D5#", "E5", "F5", "F5#", "G5", "G5#", "A5", "A5#", "B5", "C6", "C6#", "D6", "D6#", "E6", "F6", 
        };
    /// <summary>
    /// Horizontal slot of each semitone within an octave, in half-bar units: white keys sit two
    /// slots apart, and black keys sit in between. E to F jumps from 4 to 6 because that pair has
    /// no black key between them.
    /// </summary>
    private static readonly int[] MIDI_BASE_POS_X_STEP 
        = new int[] {0, 1, 2, 3, 4, 6, 7, 8, 9, 10, 11, 12};
    /// <summary>
    /// Nonzero entries mark black keys, which updateView tests to choose the black-key layout.
    /// </summary>
    private static readonly int[] MIDI_BASE_POS_Y
        = new int[] {0, 550, 0, 550, 0, 0, 550, 0, 550, 0, 550, 0 };
    public static int BarWidth = 120;
    public static int BarDistance = 10;
    public static int BaseBarHeight = 600;
    private const int MIDI_BLACK_NOTE_BASE_POS_Y = 550;
    public const int BAR_MIN_WIDTH = 100;
    public const int BAR_MAX_WIDTH = 300;
    public const int BAR_MIN_DISTANCE = 10;
    public const int BAR_MAX_DISTANCE = 30;
    public const int MIDI_C3 = 48;
    public const int MIDI_F6 = 89;
    private const int MIDI_DIFF_HEIGHT = 4;
    public int Midi;
    int PosXStep;
    int BarHeight;
    private Animator animator;
    private bool isAnimation;
    private GameObject textNote;
    private AudioSource[] Sounds;
    private Transform SongRect, SongCircle, SongSubRect;
    private int touchCount;
    private float lastTouchTime;
    public void init()
    {
        // The code expects child 0 to hold the animator and the song rectangle, child 1 the
        // circle, child 2 the sub-rectangle and child 3 the note label.
        animator = gameObject.transform.GetChild(0).GetComponent<Animator>();
        isAnimation = false;
        textNote = gameObject.transform.GetChild(3).gameObject;
        textNote.GetComponent<Text>().text = MIDI_NAMES[this.Midi - MIDI_C3];
        // Needs at least five AudioSource components: yarn, roll, left-hand yarn, left-hand roll
        // and piano, in that order.
        Sounds = GetComponents<AudioSource>();
        Sounds[0].clip = Resources.Load<AudioClip>("MarimbaTone/Yarn/" + MIDI_NAMES[this.Midi - MIDI_C3]);
        Sounds[1].clip = Resources.Load<AudioClip>("MarimbaTone/Roll/" + MIDI_NAMES[this.Midi - MIDI_C3]);
        Sounds[2].clip = Resources.Load<AudioClip>("MarimbaTone/Yarn/" + MIDI_NAMES[this.Midi - MIDI_C3]);
        Sounds[3].clip = Resources.Load<AudioClip>("MarimbaTone/Roll/" + MIDI_NAMES[this.Midi - MIDI_C3]);
        Sounds[4].clip = Resources.Load<AudioClip>("MarimbaTone/Piano/" + MIDI_NAMES[this.Midi - MIDI_C3]);
        SongRect = gameObject.transform.GetChild(0).GetChild(0);
        SongCircle = gameObject.transform.GetChild(1);
        SongSubRect = gameObject.transform.GetChild(2);
        // Runs before the next line, so the bar's own y position has already been computed when
        // child 2 reads it.
        updateView();
        // Cancels the bar's vertical offset, so the sub-rectangle does not follow the bar's
        // pitch-dependent y.
        gameObject.transform.GetChild(2).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -this.GetComponent<RectTransform>().anchoredPosition.y);
    }
    /// <summary>
    /// Adds 14 half-bar slots per octave (seven white keys) to the in-octave slot. For example,
    /// Midi 61 gives 1*14 + 1 = 15, so x = 15 * (120 + 10) / 2 = 975 with integer division.
    /// </summary>
    public void updateView()
    {
        // Calculate pos X
        PosXStep = ((Midi - MIDI_C3) / 12)*14 
            + MIDI_BASE_POS_X_STEP[(Midi - MIDI_C3) % 12];
        // white note
        if (MIDI_BASE_POS_Y[(Midi - MIDI_C3) % 12] == 0)
        {
            // White keys rise 4 units per semitone and shrink by the same amount. For example,
            // Midi 60 gives y 48 and height 600 - 48 = 552.
            GetComponent<RectTransform>().anchoredPosition 
                = new Vector2(PosXStep * (BarWidth + BarDistance) / 2,
                    (Midi - MIDI_C3) * MIDI_DIFF_HEIGHT);
            BarHeight = BaseBarHeight - ((Midi - MIDI_C3) * MIDI_DIFF_HEIGHT);
        }
        // black note
        else
        {
            GetComponent<RectTransform>().anchoredPosition
                = new Vector2(PosXStep * (BarWidth + BarDistance) / 2,
                    MIDI_BLACK_NOTE_BASE_POS_Y);
            // Every black key has the same height, 450, and its label is moved to -450 + 95 = -355
            // so it stays on the shorter bar.
            BarHeight = MIDI_BLACK_NOTE_BASE_POS_Y - 100;
            textNote.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -BarHeight + 95);
        }
        GetComponent<RectTransform>().sizeDelta
            = new Vector2(BarWidth, BarHeight);
        // The animated child is four bars wide but matches the bar's height.
        gameObject.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta
            = new Vector2(BarWidth * 4, BarHeight);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Click once effect
        if (isAnimation && !Sounds[0].isPlaying && !Sounds[1].isPlaying)
        {
            // Clearing the flag lets the next single tap start the animation again.
            isAnimation = false;
            animator.SetTrigger("UnTapTrigger");
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Double or triple click
        float t = Time.time;
        // Entries less than 0.3 s apart count as one run of taps. A longer gap restarts the count
        // at 1.
        if (t - lastTouchTime < 0.3f)
        {
            touchCount++;
        }
        else
        {
            touchCount = 1;
        }
        lastTouchTime = t;
        // User touch single
        if (touchCount == 1)
        {
            playYarn();
            // The Main component must sit on an object named "Main Camera", or GetComponent
            // returns null and this call throws.
            GameObject.Find("Main Camera").GetComponent<Main>()._on_tapMarimbaBar(Midi);
            // efx
            if (!isAnimation)
            {
                isAnimation = true;
                // The flag stops the trigger from firing again while the strike is still sounding.
                animator.SetTrigger("TapTrigger");
            }
            Debug.Log("Single");
            return;
        }
        // User touch double
        else if (touchCount == 2)
        {
            playYarn();
            GameObject.Find("Main Camera").GetComponent<Main>()._on_tapMarimbaBar(Midi);
        }
        else if (touchCount == 3)
        {
            // No sound if previous roll is playing
            if (!Sounds[1].isPlaying)
                playRoll();
        }
        // A fourth or later quick entry falls through to here and plays nothing.
        Debug.Log("Multi " + touchCount);
    }
    public void playYarn()
    {
        Sounds[0].Play();
    }
    public void playRoll()
    {
        Sounds[1].Play();
    }
    public void playYarnLeftHand()
    {
        Sounds[2].Play();
    }
    public void playRollLeftHand()
    {
        Sounds[3].Play();
    }
    public void playPiano()
    {
        Sounds[4].Play();
    }
    public void enableSongRect(UnityEngine.Color color)
    {
        SongRect.GetComponent<RawImage>().color = color;
        SongRect.gameObject.SetActive(true);
    }
    public void disableSongRect()
    {
        SongRect.gameObject.SetActive(false);
    }
    public void enableSongRoll(UnityEngine.Color color)
    {
        // The roll overlay is the first child of the song rectangle, so it only shows while that
        // rectangle is active.
        SongRect.GetChild(0).GetComponent<RawImage>().color = color;
        SongRect.GetChild(0).gameObject.SetActive(true);
    }
    public void disableSongRoll()
    {
        SongRect.GetChild(0).gameObject.SetActive(false);
    }
    public void enableSongCircle()
    {
        SongCircle.gameObject.SetActive(true);
    }
    public void disableSongCircle()
    {
        SongCircle.gameObject.SetActive(false);
    }
    public void enableSongSubRect()
    {
        SongSubRect.gameObject.SetActive(true);
    }
    public void disableSongSubRect()
    {
        SongSubRect.gameObject.SetActive(false);
    }
    public void enableTextNote()
    {
        textNote.SetActive(true);
    }
    public void disableTextNote()
    {
        textNote.SetActive(false);
    }
}

/*
 * Lays out a small marimba key for an overview strip, using the same slot arithmetic as the full
 * bar at a smaller scale. init must run after Midi is set, before either song-rectangle method is
 * used, because it caches the overlay child. Unlike the full bar, every key here shrinks with
 * pitch, and no text or sound is set up.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniMarimbaBar : MonoBehaviour
{
    private static readonly int[] MIDI_BASE_POS_X_STEP
    = new int[] { 0, 1, 2, 3, 4, 6, 7, 8, 9, 10, 11, 12 };
    private static readonly int[] MIDI_BASE_POS_Y
        = new int[] { 0, 70, 0, 70, 0, 0, 70, 0, 70, 0, 70, 0 };
    public static int BarWidth = 20;
    public static int BarDistance = 4;
    public static int BaseBarHeight = 90;
    private const int MIDI_BLACK_NOTE_BASE_POS_Y = 70;

    private const int MIDI_C3 = 48;
    private const int MIDI_DIFF_HEIGHT = 1;
    private Transform SongRect;
    public int Midi;
    int PosXStep;
    int BarHeight;
    public void init()
    {
        SongRect = gameObject.transform.GetChild(0);
        // Calculate pos X
        PosXStep = ((Midi - MIDI_C3) / 12) * 14
            + MIDI_BASE_POS_X_STEP[(Midi - MIDI_C3) % 12];
        // Computed before the white/black branch, so black keys also shorten by one unit per
        // semitone. For example, Midi 61 gives 90 - 13 = 77.
        BarHeight = BaseBarHeight - ((Midi - MIDI_C3) * MIDI_DIFF_HEIGHT);
        // white note
        if (MIDI_BASE_POS_Y[(Midi - MIDI_C3) % 12] == 0)
        {
            GetComponent<RectTransform>().anchoredPosition
                = new Vector2(PosXStep * (BarWidth + BarDistance) / 2,
                    (Midi - MIDI_C3) * MIDI_DIFF_HEIGHT);
        }
        // black note
        else
        {
            // For Midi 61, the slot is 15, so x = 15 * (20 + 4) / 2 = 180 and y is fixed at 70.
            GetComponent<RectTransform>().anchoredPosition
                = new Vector2(PosXStep * (BarWidth + BarDistance) / 2,
                    MIDI_BLACK_NOTE_BASE_POS_Y);
        }
        GetComponent<RectTransform>().sizeDelta
            = new Vector2(BarWidth, BarHeight);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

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
}

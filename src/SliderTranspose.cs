/*
 * Drives the transpose slider: it shows the current offset with a sign and forwards it as a whole
 * number to the song note builder.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderTranspose : MonoBehaviour
{
    private static readonly string[] TONE_KEY_NAMES = {"C, a", "C#, a#", "D, b", "Eb, c", "E, c#", "F, d", "F#, d#",
        "G, e", "Ab, f", "A, f#", "Bb, g", "B, g#"};
    private Text textTranspose;
    private Slider slider;
    public void init(int transposeMin, int transposeMax)
    {
        textTranspose = gameObject.transform.GetChild(3).GetComponent<Text>();
        slider = GetComponent<Slider>();
        slider.minValue = transposeMin;
        slider.maxValue = transposeMax;
        // Resets to no transpose, so the given range should include 0.
        slider.value = 0;
        textTranspose.text = "0";
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void _on_Slider_changed(float value)
    {
        // Adds an explicit plus for positive offsets, because negative values already carry their
        // own minus sign.
        if (value > 0)
            textTranspose.text = "+" + value;
        else
            textTranspose.text = "" + value;
        // Casting to int drops any fractional part of the slider value.
        GameObject.Find("Main Camera").GetComponent<SongNoteBuilder>().setTransposeTone((int)value);
    }
}

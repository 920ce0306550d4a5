using UnityEngine;
using UnityEngine.UI;

public class ButtonSong : MonoBehaviour {
    private int value;

    /// <summary>
    /// The value is returned unchanged to Main on press. songName is only displayed.
    /// </summary>
    public void init(int value, string songName)
    {
        this.value = value;
        transform.GetChild(0).GetComponent<Text>().text = songName;
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Main is found by the object name "Main Camera".
    /// </summary>
    public void _on_pressed()
    {
        GameObject.Find("Main Camera").GetComponent<Main>()._on_chooseSong(value);
    }
}

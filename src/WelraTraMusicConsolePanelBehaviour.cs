/*
 * Plays, shares or deletes one saved recording in a panel. show caches the panel's child objects
 * and loads the clip, so it must run before the panel is active, because Update and every button
 * handler use those cached children. Each handler switches which buttons are visible: an idle
 * layout (delete, share, play), a playing layout (stop, pause) and a delete-confirmation layout
 * (cancel, ok).
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class WelraTraMusicConsolePanelBehaviour : MonoBehaviour {
    private string songName;
    private GameObject objRef;
    private AudioSource audioSource;
    private GameObject textSrc;
    private GameObject buttonDelete;
    private GameObject buttonShare;
    private GameObject buttonPlay;
    private GameObject buttonStop;
    private GameObject buttonPause;
    private GameObject buttonDeleteCancel;
    private GameObject buttonDeleteOk;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // The pause button is visible only while a clip is playing, so this resets the panel when
        // playback ends on its own. A paused clip has the pause button hidden, so it is left
        // alone.
        if (gameObject.activeSelf && buttonPause.activeSelf && !audioSource.isPlaying)
        {
            _on_ButtonStop_pressed();
        }
	}

    public void show(AudioClip srcClip, string srcName, GameObject objRef)
    {
        // Children are found by position: 1 is the text label and 3 to 9 are the buttons.
        audioSource = GetComponent<AudioSource>();
        textSrc = transform.GetChild(1).gameObject;
        buttonDelete = transform.GetChild(3).gameObject;
        buttonShare = transform.GetChild(4).gameObject;
        buttonPlay = transform.GetChild(5).gameObject;
        buttonStop = transform.GetChild(6).gameObject;
        buttonPause = transform.GetChild(7).gameObject;
        buttonDeleteCancel = transform.GetChild(8).gameObject;
        buttonDeleteOk = transform.GetChild(9).gameObject;

        songName = srcName;
        this.objRef = objRef;

        audioSource.clip = srcClip;
        textSrc.GetComponent<Text>().text = srcName;
        // Stop stops any earlier clip and resets the layout to idle.
        _on_ButtonStop_pressed();

        gameObject.SetActive(true);
    }

    public void hide()
    {
        // Stopping first keeps audio from playing on while the panel is hidden.
        _on_ButtonStop_pressed();
        gameObject.SetActive(false);
    }

    public void _on_ButtonDelete_pressed()
    {
        buttonDelete.SetActive(false);
        buttonShare.SetActive(false);
        buttonPlay.SetActive(false);
        buttonDeleteCancel.SetActive(true);
        buttonDeleteOk.SetActive(true);
        // The label holds the confirmation question until cancel restores the name.
        textSrc.GetComponent<Text>().text = "Delete " + songName + " record?";
    }

    public void _on_ButtonDeleteCancel_pressed()
    {
        buttonDelete.SetActive(true);
        buttonShare.SetActive(true);
        buttonPlay.SetActive(true);
        buttonDeleteCancel.SetActive(false);
        buttonDeleteOk.SetActive(false);
        textSrc.GetComponent<Text>().text = songName;
    }

    public void _on_ButtonDeleteOk_pressed()
    {
        // The recording's file name is used to build its path under the Records folder.
        File.Delete(Application.persistentDataPath + "/Records/" + songName);
        // objRef is the entry passed to show, removed along with the file.
        Destroy(objRef);
        hide();
    }

    public void _on_ButtonShare_pressed()
    {
        // Passes the same recording file to NativeShare.
        new NativeShare().AddFile(Application.persistentDataPath + "/Records/" + songName, null).Share();
    }

    public void _on_ButtonPlay_pressed()
    {
        buttonDelete.SetActive(false);
        buttonShare.SetActive(false);
        buttonPlay.SetActive(false);
        buttonStop.SetActive(true);
        buttonPause.SetActive(true);
        audioSource.Play();
    }

    public void _on_ButtonStop_pressed()
    {
        buttonDelete.SetActive(true);
        buttonShare.SetActive(true);
        buttonPlay.SetActive(true);
        buttonStop.SetActive(false);
        buttonPause.SetActive(false);
        buttonDeleteCancel.SetActive(false);
        buttonDeleteOk.SetActive(false);
        audioSource.Stop();
    }

    public void _on_ButtonPause_pressed()
    {
        // Stop stays visible, and Play shows again so playback can be started from the paused
        // state.
        buttonPause.SetActive(false);
        buttonPlay.SetActive(true);
        audioSource.Pause();
    }
}

using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world song list: one button per MIDI file in the Songs folder under persistent data.
/// Child 0 is the close button, child 1 the scroll view whose content holds the buttons.
/// </summary>
public class WorldCanvas : MonoBehaviour
{
    public Button ButtonWorldSongPrefab;

    public void init()
    {
        Transform content = transform.Find("SongScrollView/Viewport/Content");
        string dir_path = Application.persistentDataPath + "/Songs";
        try
        {
            DirectoryInfo dir = new DirectoryInfo(dir_path);
            FileInfo[] info = dir.GetFiles();
            foreach (FileInfo f in info)
            {
                string songPath = f.FullName;
                string songName = Path.GetFileNameWithoutExtension(f.Name);
                Button newButtonSong = Instantiate(ButtonWorldSongPrefab);
                newButtonSong.transform.SetParent(content);
                newButtonSong.transform.GetChild(0).GetComponent<Text>().text = songName;
                newButtonSong.onClick.AddListener(() => _on_song_pressed(songPath, songName));
            }
        }
        catch {
            print("File not founds");
        }
    }

    public void show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Main is found by the object name "Main Camera"; it gets the file's bytes and the song's name.
    /// </summary>
    private void _on_song_pressed(string songPath, string songName)
    {
        gameObject.SetActive(false);
        GameObject.Find("Main Camera").GetComponent<Main>()._on_chooseWorldSong(new MemoryStream(File.ReadAllBytes(songPath)), songName);
    }
}

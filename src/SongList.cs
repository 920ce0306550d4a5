/*
 * Fills the song menu with one button per entry in SongNames, in array order.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongList : MonoBehaviour
{
    public static readonly string[] SongNames = new string[] {"FreePlay", "Happy birthday", "Happy new year - ABBA", "We are the world - Michael Jackson",
        "Right here waiting - Richard Max", "Baby Shark - Pinkfong", "Despacito - Luis Fonsi", "You are my sunshine - Jimmie Davis", 
        "Kiss the rain - Yiruma", "Endless love (The Myth OST)\n- Jackie Chan ft. Kim Hee Seon", "More songs..." };
    public Button ButtonSongPrefab;
    void Start()
    {
        for (int i = 0; i < SongNames.Length; i++) {
            Button newButtonSong = Instantiate(ButtonSongPrefab);
            newButtonSong.transform.SetParent(gameObject.transform);
            // The last entry gets id -1 instead of its index, marking it as a menu link rather
            // than a playable song. Other entries use their position, so "FreePlay" gets 0.
            if (i == SongNames.Length - 1)
                newButtonSong.GetComponent<ButtonSong>().init(-1, SongNames[i]);
            else
                newButtonSong.GetComponent<ButtonSong>().init(i, SongNames[i]);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

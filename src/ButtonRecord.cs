using UnityEngine;
using UnityEngine.UI;

public class ButtonRecord : MonoBehaviour {
    private string recordName;

    /// <summary>
    /// The first child must carry a Text, which displays the record's file name.
    /// </summary>
    public void init(string recordName)
    {
        this.recordName = recordName;
        transform.GetChild(0).GetComponent<Text>().text = recordName;
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Main is found by the object name "Main Camera". This button's object is passed along with
    /// the name.
    /// </summary>
    public void _on_pressed()
    {
        GameObject.Find("Main Camera").GetComponent<Main>()._on_chooseRecord(recordName, this.gameObject);
    }
}

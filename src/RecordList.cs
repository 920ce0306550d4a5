/*
 * Builds one button per file in the app's Records folder when the scene starts.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class RecordList : MonoBehaviour
{
    public Button ButtonRecordPrefab;
    void Start()
    {
        string dir_path = Application.persistentDataPath + "/Records";
        try
        {
            DirectoryInfo dir = new DirectoryInfo(dir_path);
            FileInfo[] info = dir.GetFiles();
            foreach (FileInfo f in info)
            {
                // Any exception, including a missing folder, skips the rest of the loop and only
                // prints a message.
                addNewRecord(f.Name);
            }
        }
        catch {
            print("File not founds");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void addNewRecord(string recordName)
    {
        var newButtonRecord = Instantiate(ButtonRecordPrefab);
        newButtonRecord.transform.SetParent(gameObject.transform);
        // Moving each new button to index 0 puts the latest addition at the top, so files appear
        // in reverse order of enumeration.
        newButtonRecord.transform.SetSiblingIndex(0);
        newButtonRecord.GetComponent<ButtonRecord>().init(recordName);
    }
}

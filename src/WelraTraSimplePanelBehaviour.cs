/*
 * Sets up a dialog panel with a title, a message and up to three buttons. A button is hidden when
 * its label is null. A press reports -1, 0 or 1 for the left, center or right button to the
 * callback given at init.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelraTraSimplePanelBehaviour : MonoBehaviour {
    public interface ICallback
    {
        void _on_ButtonPanel_pressed(int id);
    }

    private ICallback callback;

    /// <summary>
    /// Children are found by position: child 0 holds the title text, 1 the message, and 2 to 4 the
    /// buttons, each with its label as first child.
    /// </summary>
    public void init(string title, string text, string buttonLeft = null, string buttonCenter = null, string buttonRight = null, ICallback callback = null)
    {
        transform.GetChild(0).GetChild(0).GetComponent<Text>().text = title;
        transform.GetChild(1).GetComponent<Text>().text = text;

        if (buttonLeft == null)
        {
            transform.GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(2).GetChild(0).GetComponent<Text>().text = buttonLeft;
        }

        if (buttonCenter == null)
        {
            transform.GetChild(3).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(3).GetChild(0).GetComponent<Text>().text = buttonCenter;
        }

        if (buttonRight == null)
        {
            transform.GetChild(4).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(4).gameObject.SetActive(true);
            transform.GetChild(4).GetChild(0).GetComponent<Text>().text = buttonRight;
        }

        // Each init replaces the callback. With a null callback, button presses do nothing.
        this.callback = callback;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void _on_ButtonLeft_pressed()
    {
        if (callback != null) callback._on_ButtonPanel_pressed(-1);
    }

    public void _on_ButtonCenter_pressed()
    {
        if (callback != null) callback._on_ButtonPanel_pressed(0);
    }

    public void _on_ButtonRight_pressed()
    {
        if (callback != null) callback._on_ButtonPanel_pressed(1);
    }
}

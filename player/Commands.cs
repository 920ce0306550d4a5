// The Unity player's part: turns a typed command into the touch, click or change that Unity would
// deliver, and prints the screen (shared/DESIGN.md, "The player's input and output").
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	/// <summary>Runs one command line. Returns the seconds before the next command is read, or -1 to stop.</summary>
	public static float Execute(string line)
	{
		// The line is split into a verb and a target. For toggle, slide and scroll the target's
		// last word is the value and the rest is the name: "slide SliderTranspose 3" gives name
		// "SliderTranspose" and value "3". Click and tap use the whole target, so their names may
		// hold spaces.
		line = line.Trim();
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string target = space < 0 ? "" : line.Substring(space + 1).Trim();
		int last = target.LastIndexOf(' ');
		string name = last < 0 ? target : target.Substring(0, last);
		string value = last < 0 ? "" : target.Substring(last + 1);
		float number = 0;
		// Wait parses its whole target, while slide and scroll parse the last word. An unparsable
		// number stops the command before any handler runs.
		if (verb is "wait" or "slide" or "scroll"
			&& !float.TryParse(verb == "wait" ? target : value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
		{
			Console.WriteLine("not a number in: " + line);
			// Zero lets the caller read the next command on its next due frame instead of
			// stopping.
			return 0;
		}
		try
		{
			switch (verb)
			{
				case "":
					break;
				case "quit":
					return -1;
				case "wait":
					return number;
				case "click":
					Find<Button>(target)?.onClick.Invoke();
					break;
				case "toggle":
					Toggle toggle = Find<Toggle>(name);
					// Any value other than "on", including none, sets the toggle off.
					if (toggle != null)
						toggle.isOn = value == "on";
					break;
				case "slide":
					Slider slider = Find<Slider>(name);
					if (slider != null)
						slider.value = number;
					break;
				case "scroll":
					Scrollbar scrollbar = Find<Scrollbar>(name);
					if (scrollbar != null)
						scrollbar.value = number;
					break;
				case "tap":
					// A tap is a pointer entering the bar, with empty event data.
					Find<MarimbaBar>(target)?.OnPointerEnter(new PointerEventData());
					break;
				case "show":
					// A bare "show" prints the whole UI canvas.
					GameObject shown = GameObject.Find(target == "" ? "UICanvas" : target);
					if (shown == null)
						Console.WriteLine("no active " + target);
					else
						Show(shown, 0);
					break;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
		}
		catch (Exception e)
		{
			// A handler's exception is logged and the run goes on, since the method still returns
			// 0.
			Debug.LogException(e);
		}
		return 0;
	}

	/// <summary>The first active object with a T whose name, path (or end of path) or label text is the target.</summary>
	private static T Find<T>(string target) where T : Component
	{
		// Roots are searched in list order and the first match wins. Prefabs are taken out of
		// Roots, so they are never matched.
		foreach (GameObject root in PlayerLoop.Roots.ToArray())
		{
			T found = FindBelow<T>(root, target);
			if (found != null)
				return found;
		}
		Console.WriteLine("no active " + typeof(T).Name + " " + target);
		return null;
	}

	/// <summary>
	/// Depth-first, parent before children. An inactive object hides its whole subtree, even active
	/// descendants.
	/// </summary>
	private static T FindBelow<T>(GameObject obj, string target) where T : Component
	{
		if (!obj.activeSelf)
			return null;
		T component = obj.GetComponent<T>();
		if (component != null)
		{
			string label = Label(obj);
			// A button can be named by its label: "click x1" reaches ButtonSpeed through its Text
			// child. A multi-line label also matches on its first line alone.
			if (obj.IsNamed(target) || (label != null && (label == target || label.Split('\n')[0] == target)))
				return component;
		}
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			T found = FindBelow<T>(obj.transform.GetChild(i).gameObject, target);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>The text of the first Text on the object or below it.</summary>
	private static string Label(GameObject obj)
	{
		// The object's own Text wins, then each child's subtree in order. Null means no Text
		// anywhere below.
		Text text = obj.GetComponent<Text>();
		if (text != null)
			return text.text;
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			string label = Label(obj.transform.GetChild(i).gameObject);
			if (label != null)
				return label;
		}
		return null;
	}

	private static void Show(GameObject obj, int depth)
	{
		// Two spaces of indent for each level below the shown object.
		var line = new StringBuilder(new string(' ', depth * 2) + obj.name);
		Text text = obj.GetComponent<Text>();
		if (text != null)
			line.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
		Toggle toggle = obj.GetComponent<Toggle>();
		if (toggle != null)
			line.Append(toggle.isOn ? " on" : " off");
		Slider slider = obj.GetComponent<Slider>();
		if (slider != null)
			line.Append(" value=" + Number(slider.value) + " range=" + Number(slider.minValue) + ".." + Number(slider.maxValue));
		Scrollbar scrollbar = obj.GetComponent<Scrollbar>();
		if (scrollbar != null)
			line.Append(" value=" + Number(scrollbar.value) + " size=" + Number(scrollbar.size));
		RawImage image = obj.GetComponent<RawImage>();
		if (image != null)
			line.Append(" color=" + image.color);
		Animator animator = obj.GetComponent<Animator>();
		if (animator != null && animator.lastTrigger != null)
			line.Append(" trigger=" + animator.lastTrigger);
		RectTransform rect = obj.GetComponent<RectTransform>();
		line.Append(" pos=(" + Number(rect.anchoredPosition.x) + ", " + Number(rect.anchoredPosition.y) + ")");
		line.Append(" size=(" + Number(rect.sizeDelta.x) + ", " + Number(rect.sizeDelta.y) + ")");
		// Angle, scale and anchorMin.x are printed only when they differ from 0, 1 and 0, which
		// keeps the usual line short.
		if (rect.eulerAngles.z != 0)
			line.Append(" angle=" + Number(rect.eulerAngles.z));
		if (rect.localScale.x != 1)
			line.Append(" scale=" + Number(rect.localScale.x));
		if (rect.anchorMin.x != 0)
			line.Append(" anchorMin.x=" + Number(rect.anchorMin.x));
		Console.WriteLine(line);
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			// Inactive children and their subtrees are left out of the printout.
			if (obj.transform.GetChild(i).gameObject.activeSelf)
				Show(obj.transform.GetChild(i).gameObject, depth + 1);
		}
	}

	private static string Number(float value)
	{
		// Adding 0 turns -0 into +0, so "-0" is never printed. The format keeps at most three
		// decimals: 1.23456 prints "1.235" and 2 prints "2".
		return (value + 0.0f).ToString("0.###", CultureInfo.InvariantCulture);
	}
}

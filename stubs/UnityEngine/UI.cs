// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events): the controls and their
// events. Plain code, not Unity's; only what the scripts in src/ call and the scene wires.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T>(T value);

	public abstract class UnityEventBase
	{
		protected readonly List<Delegate> listeners = new List<Delegate>();

		/// <summary>A copy whose listeners that pointed into a prefab point into its copy.</summary>
		internal UnityEventBase Copy(Dictionary<object, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (Delegate listener in listeners)
			{
				copy.listeners.Add(listener.Target != null && map.TryGetValue(listener.Target, out object target)
					? Delegate.CreateDelegate(listener.GetType(), target, listener.Method)
					: listener);
			}
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	public class UnityEvent<T> : UnityEventBase
	{
		public void AddListener(UnityAction<T> call) { listeners.Add(call); }

		public void Invoke(T value)
		{
			foreach (UnityAction<T> call in listeners.ToArray())
				call(value);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Component
	{
		public string text = "";
	}

	public class RawImage : Component
	{
		public Color color = Color.white;
	}

	public class Button : Component
	{
		public UnityEvent onClick = new UnityEvent();
	}

	/// <summary>Toggles in one group: switching one on switches the others off.</summary>
	public class ToggleGroup : Component
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	public class Toggle : Component
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		private bool on;
		private ToggleGroup toggleGroup;

		public ToggleGroup group
		{
			get { return toggleGroup; }
			set { toggleGroup = value; value.toggles.Add(this); }
		}

		/// <summary>Fires onValueChanged when it changes, also when code sets it.</summary>
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value)
					return;
				on = value;
				if (on && toggleGroup != null)
				{
					foreach (Toggle other in toggleGroup.toggles)
					{
						if (other != this)
							other.isOn = false;
					}
				}
				onValueChanged.Invoke(on);
			}
		}
	}

	/// <summary>Keeps value within minValue..maxValue; fires onValueChanged when the value changes.</summary>
	public class Slider : Component
	{
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		private float min;
		private float max = 1;
		private float current;

		public float minValue { get { return min; } set { min = value; Set(current); } }
		public float maxValue { get { return max; } set { max = value; Set(current); } }
		public float value { get { return current; } set { Set(value); } }

		private void Set(float input)
		{
			float next = Math.Max(min, Math.Min(max, input));
			if (next == current)
				return;
			current = next;
			onValueChanged.Invoke(current);
		}
	}

	/// <summary>Keeps value in 0..1; on a change sets its handle's anchorMin.x to value * (1 - size),
	/// then fires onValueChanged.</summary>
	public class Scrollbar : Component
	{
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public RectTransform handleRect;
		private float current;
		private float handleSize;

		public float size { get { return handleSize; } set { handleSize = Math.Max(0, Math.Min(1, value)); MoveHandle(); } }

		public float value
		{
			get { return current; }
			set
			{
				float next = Math.Max(0, Math.Min(1, value));
				if (next == current)
					return;
				current = next;
				MoveHandle();
				onValueChanged.Invoke(current);
			}
		}

		private void MoveHandle()
		{
			if (handleRect != null)
				handleRect.anchorMin = new Vector2(current * (1 - handleSize), handleRect.anchorMin.y);
		}
	}
}

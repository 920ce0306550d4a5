// Stand-in for the Unity engine (UnityEngine): the scene's roots and the frame loop (Start, Update,
// coroutines, Destroy at the end of a frame) with the game clock. Plain code, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public const float FrameTime = 1.0f / 60.0f;

		/// <summary>The objects at the top of the scene.</summary>
		public static readonly List<GameObject> Roots = new List<GameObject>();
		internal static readonly List<GameObject> Destroyed = new List<GameObject>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

		private class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
		}

		/// <summary>Empties the scene and sets the clock back to 0, as a new start of the program.</summary>
		public static void Reset()
		{
			Roots.Clear();
			Destroyed.Clear();
			routines.Clear();
			Time.time = 0;
			UnityEngine.Android.Permission.Reset();
			Microphone.End(null);
		}

		/// <summary>Runs one frame: Start where it is due, Update, the coroutines, then the destroys.</summary>
		public static void Step()
		{
			Time.deltaTime = FrameTime;
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					Send(behaviour, 0);
				}
			}
			foreach (MonoBehaviour behaviour in ActiveBehaviours())
			{
				if (behaviour.started)
					Send(behaviour, 1);
			}
			foreach (Routine routine in routines.ToArray())
			{
				if (Time.time >= routine.resumeAt && routine.owner.gameObject.activeInHierarchy)
					Resume(routine);
			}
			foreach (GameObject obj in Destroyed)
			{
				if (obj.transform.parent != null)
					obj.transform.parent.children.Remove(obj.transform);
				Roots.Remove(obj);
			}
			Destroyed.Clear();
			Time.time += FrameTime;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var routine = new Routine { owner = owner, body = body };
			routines.Add(routine);
			Resume(routine);
		}

		private static void Resume(Routine routine)
		{
			try
			{
				if (!routine.body.MoveNext())
				{
					routines.Remove(routine);
					return;
				}
			}
			catch (Exception e)
			{
				routines.Remove(routine);
				Debug.LogException(e);
				return;
			}
			var wait = routine.body.Current as WaitForSeconds;
			routine.resumeAt = Time.time + (wait == null ? FrameTime / 2 : wait.seconds);
		}

		private static List<MonoBehaviour> ActiveBehaviours()
		{
			var found = new List<MonoBehaviour>();
			foreach (GameObject root in Roots.ToArray())
				Collect(root, found);
			return found;
		}

		private static void Collect(GameObject obj, List<MonoBehaviour> found)
		{
			if (!obj.activeSelf)
				return;
			foreach (Component component in obj.components)
			{
				if (component is MonoBehaviour behaviour)
					found.Add(behaviour);
			}
			foreach (Transform child in obj.transform.children.ToArray())
				Collect(child.gameObject, found);
		}

		/// <summary>Calls the behaviour's Start (0) or Update (1) where its class has one.</summary>
		private static void Send(MonoBehaviour behaviour, int message)
		{
			if (!behaviour.gameObject.activeInHierarchy)
				return;
			Type type = behaviour.GetType();
			if (!messages.TryGetValue(type, out MethodInfo[] methods))
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				methods = new[] { type.GetMethod("Start", flags, Type.EmptyTypes), type.GetMethod("Update", flags, Type.EmptyTypes) };
				messages[type] = methods;
			}
			if (methods[message] == null)
				return;
			try
			{
				methods[message].Invoke(behaviour, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = PlayerLoop.FrameTime;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}

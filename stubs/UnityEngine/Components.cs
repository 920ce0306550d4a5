// Stand-in for the Unity engine (UnityEngine, UnityEngine.EventSystems, UnityEngine.Android): the camera,
// animator, particles, application, PlayerPrefs, Resources and the permission dialog.
// Plain code, not Unity's; only what the scripts in src/ call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Camera : Component
	{
		public float orthographicSize;
		public float aspect;
	}

	public class Animator : Component
	{
		/// <summary>The last trigger set, for the screen to show.</summary>
		public string lastTrigger;

		public void SetTrigger(string name)
		{
			lastTrigger = name;
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;

		public MainModule main { get { return new MainModule(this); } }

		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public Color startColor
			{
				get { return system.startColor; }
				set { system.startColor = value; }
			}
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.bytes as a TextAsset or Resources/&lt;path&gt;.wav as an AudioClip
		/// from beside the program; null where the file is missing.</summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".bytes"))
				return (T)(Object)new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file + ".bytes") };
			if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav"))
				return (T)(Object)WavUtility.ToAudioClip(file + ".wav");
			return null;
		}
	}

	public static class Application
	{
		/// <summary>PERSISTENT_DATA_PATH, or PersistentData in the current folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("open " + url);
		}
	}

	/// <summary>Whole-number preferences kept in a file under persistentDataPath, one "key=value" a line.</summary>
	public static class PlayerPrefs
	{
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Read()
		{
			var values = new Dictionary<string, string>();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int split = line.IndexOf('=');
					if (split > 0)
						values[line.Substring(0, split)] = line.Substring(split + 1);
				}
			}
			return values;
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Read().TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> values = Read();
			values[key] = value.ToString();
			var lines = new List<string>();
			foreach (var pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}

namespace UnityEngine.Android
{
	/// <summary>The system's permission dialog, answered by a user who accepts.</summary>
	public static class Permission
	{
		private static readonly HashSet<string> granted = new HashSet<string>();

		public static bool HasUserAuthorizedPermission(string permission)
		{
			return granted.Contains(permission);
		}

		public static void RequestUserPermission(string permission)
		{
			granted.Add(permission);
		}

		internal static void Reset()
		{
			granted.Clear();
		}
	}
}

// Stand-in for Unity's Time, Debug, Screen, Application, PlayerPrefs, Resources and LayerMask (engine stand-in).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 60f;
		static int s_frame;

		public static float time { get; private set; }
		/// <summary>
		/// The step is fixed at 1/60 s on every frame here, while Unity's deltaTime is the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime { get { return Step; } }
		public static int frameCount { get { return s_frame; } }
		/// <summary>
		/// Derived from the frame count, so it moves only when frames are stepped; Unity's value is
		/// wall-clock time and keeps running between frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_frame * Step; } }

		internal static void Reset()
		{
			s_frame = 0;
			time = 0f;
		}

		internal static void Advance()
		{
			s_frame++;
			time += deltaTime;
		}
	}


	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Output("log: " + message);
		}

		public static void LogWarning(object message)
		{
			Engine.Output("warning: " + message);
		}

		public static void LogError(object message)
		{
			Engine.Output("error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Engine.Output("error: " + exception);
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = Hugarian,
	}

	public static class Application
	{
		internal static string s_loadedLevelName = string.Empty;

		/// <summary>
		/// Always reports Android, whatever the host machine is, where Unity reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath { get; internal set; }
		public static string loadedLevelName { get { return s_loadedLevelName; } }

		/// <summary>
		/// Only Japanese or English can come out of this stub, where Unity maps the device language
		/// onto the whole enum.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get { return Locale.IsJapanese() ? SystemLanguage.Japanese : SystemLanguage.English; }
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.QueueLoad(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Engine.QueueLoad(name, true);
		}

		internal static void Reset()
		{
			s_loadedLevelName = string.Empty;
			targetFrameRate = -1;
		}
	}

	/// <summary>The machine's language: the current culture, or LANG when the culture is the invariant one.</summary>
	internal static class Locale
	{
		internal static string Code()
		{
			CultureInfo c = CultureInfo.CurrentCulture;
			if (!string.IsNullOrEmpty(c.Name))
			{
				return c.TwoLetterISOLanguageName;
			}
			string lang = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).Split('.', '_', '-')[0];
			return lang.Length == 0 || lang == "C" || lang == "POSIX" ? "en" : lang;
		}

		internal static bool IsJapanese()
		{
			return Code() == "ja";
		}

		internal static string DisplayLanguage(string code)
		{
			if (code == "ja")
			{
				return "Japanese";
			}
			try
			{
				string n = CultureInfo.GetCultureInfo(code).EnglishName;
				int p = n.IndexOf(" (");
				return p > 0 ? n.Substring(0, p) : n;
			}
			catch (CultureNotFoundException)
			{
				return "English";
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values = new Dictionary<string, string>();

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		internal static void Load()
		{
			s_values = new Dictionary<string, string>();
			if (!File.Exists(FilePath))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
				{
					s_values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
				}
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, s_values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static bool HasKey(string key)
		{
			return s_values.ContainsKey(key);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return s_values.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			// The write goes to disk at once here, where Unity keeps changes in memory until Save
			// is called or the application quits.
			s_values[key] = value ?? string.Empty;
			Save();
		}






		public static void DeleteAll()
		{
			s_values.Clear();
			Save();
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// Beyond assets registered with the engine, this stub only reads files from the resources
		/// folder as TextAsset, and gives null for any other type; Unity loads every asset type it
		/// has imported.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			if (Engine.s_resources.TryGetValue(path, out Object asset) && Object.Alive(asset))
			{
				return type.IsInstanceOfType(asset) ? asset : null;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(Engine.ResourcesFolder))
			{
				return null;
			}
			string full = Path.Combine(Engine.ResourcesFolder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			if (file == null)
			{
				return null;
			}
			return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Finishes at once and unloads nothing, where Unity's operation runs over later
			// frames.
			return new AsyncOperation { m_done = true };
		}
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "System" };

		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int value)
		{
			return new LayerMask { value = value };
		}

		/// <summary>
		/// Only the fixed names in s_names resolve here; Unity looks up the layers defined in the
		/// project settings.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(s_names, layerName);
		}


		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}

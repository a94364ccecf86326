// Stand-in for the Unity engine's API: Debug, Application, PlayerPrefs, Resources, Screen, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
		/// <summary>
		/// Draws nothing in this stub, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
	}

	public static class Application
	{
		/// <summary>
		/// It is settable here and points under the temp folder, unlike Unity, where it is
		/// read-only and chosen by the player.
		/// </summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// It is only stored in this stub, while Unity paces frames to this rate.
		/// </summary>
		public static int targetFrameRate = -1;
		// Destroys every object not kept by DontDestroyOnLoad (at the end of the frame when called
		// inside one), then asks the host (Engine.LevelLoader) to build the level.
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
	}

	// Keys and values kept in a file under Application.persistentDataPath, loaded on first use.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> _data;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static bool _hooked;

		static Dictionary<string, object> Data
		{
			get
			{
				if (_data != null) return _data;
				_data = new Dictionary<string, object>();
				if (!_hooked) { _hooked = true; AppDomain.CurrentDomain.ProcessExit += (s, e) => Save(); }
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string k = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						var inv = System.Globalization.CultureInfo.InvariantCulture;
						_data[k] = p[0] == "i" ? int.Parse(v, inv) : p[0] == "f" ? float.Parse(v, inv) : (object)v;
					}
				return _data;
			}
		}

		public static void Save()
		{
			if (_data == null) return;
			var sb = new StringBuilder();
			foreach (var kv in _data)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
				sb.Append(t).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetFloat(string key, float value) { Data[key] = value; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
	}

	// Returns what the host registered under a path.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> _registry = new Dictionary<string, Object>();
		public static void Register(string path, Object obj)
		{
			if (obj is GameObject go && go.transform.parent == null) Engine.MakePrefab(go);
			_registry[path] = obj;
		}
		public static Object Load(string path) { return _registry.TryGetValue(path, out var o) && o ? o : null; }
		public static Object Load(string path, Type type) { var o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain settable values here, whereas Unity's are read-only and changed through
		/// Screen.SetResolution.
		/// </summary>
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}

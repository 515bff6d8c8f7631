// Stand-in for the Unity engine: Application (ExternalEval only records the script: there is no web page), QualitySettings, Time (driven by EngineHost), Random, PlayerPrefs, Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				path = string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "game-data") : path;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static bool isEditor => false;

		public static bool isPlaying => true;

		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// No level is loaded here; Unity adds the named level's objects to the current scene.
		/// </summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => new AsyncOperation();

		public static readonly List<string> ExternalEvalScripts = new List<string>();

		public static void ExternalEval(string script) => ExternalEvalScripts.Add(script);
	}

	public static class SystemInfo
	{
		public static int systemMemorySize => int.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_MEMORY_MB"), out int mb) ? mb : 2048;
	}

	public static class QualitySettings
	{
		internal const int DefaultLevel = 0;
		private static int level = DefaultLevel;

		public static int GetQualityLevel() => level;

		public static void SetQualityLevel(int index) => level = index;
	}

	public static class Time
	{
		private static double scaledTotal;
		private static double unscaledTotal;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		/// <summary>
		/// Not smoothed here, just equal to deltaTime.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;

		public static float unscaledTime { get; private set; }

		public static float realtimeSinceStartup => unscaledTime;

		public static float timeScale { get; set; } = 1f;

		public static int frameCount { get; private set; }

		internal static void EngineAdvance(float dt)
		{
			frameCount++;
			unscaledTotal += dt;
			unscaledTime = (float)unscaledTotal;
			deltaTime = dt * timeScale;
			scaledTotal += deltaTime;
			time = (float)scaledTotal;
		}

		internal static void EngineReset()
		{
			time = deltaTime = unscaledTime = 0f;
			scaledTotal = unscaledTotal = 0d;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Random
	{
		/// <summary>
		/// A fixed seed, so every run gives the same sequence; Unity's generator starts from a
		/// different seed each run.
		/// </summary>
		internal const int DefaultSeed = 12345;
		private static System.Random random = new System.Random(DefaultSeed);

		internal static void EngineReseed() => random = new System.Random(DefaultSeed);

		public static float value => (float)random.NextDouble();

		public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();

		public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> values;
		private static string loadedFrom;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		private static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		private static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Written to disk on every set; Unity keeps changes in memory until PlayerPrefs.Save
			// is called or the application quits.
			Save();
		}

		public static void SetInt(string key, int value) => Set(key, value);

		public static void SetString(string key, string value) => Set(key, value);

		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;

		public static string GetString(string key, string defaultValue = "") =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;

		public static bool HasKey(string key) => Values.ContainsKey(key);

		private static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine("[Log] " + message);

		public static void Log(object message, Object context) => Log(message);

		public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + message);

		public static void LogWarning(object message, Object context) => LogWarning(message);

		public static void LogError(object message) => Console.Out.WriteLine("[Error] " + message);

		public static void LogError(object message, Object context) => LogError(message);

		public static void LogException(Exception exception) => LogError(exception);

		/// <summary>
		/// Draws nothing here.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
		{
		}
	}
}

// Stand-in for the Unity engine: Resources, reading the assets in <program folder>/Resources (see RESOURCES.md).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			bool text = systemTypeInstance == typeof(TextAsset);
			string key = (text ? "text:" : string.Empty) + path;
			if (!cache.TryGetValue(key, out Object asset) || !asset)
			{
				asset = Read(path, text);
				if (asset != null)
				{
					cache[key] = asset;
				}
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		private static Object Read(string path, bool text)
		{
			// Assets are read from loose files beside the program, unlike Unity, which loads them
			// from Resources folders built into the player.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			try
			{
				if (!text && File.Exists(file + ".json"))
				{
					return EngineJsonReader.Read(File.ReadAllText(file + ".json"), Path.GetFileName(path));
				}
				foreach (string ext in text ? new[] { ".txt", ".json" } : new[] { ".txt" })
				{
					if (File.Exists(file + ext))
					{
						return new TextAsset { name = Path.GetFileName(path), EngineBytes = File.ReadAllBytes(file + ext) };
					}
				}
				foreach (string ext in new[] { ".png", ".jpg" })
				{
					if (!text && File.Exists(file + ext))
					{
						Texture2D tex = new Texture2D(2, 2);
						tex.name = Path.GetFileName(path);
						tex.EngineLoadImage(File.ReadAllBytes(file + ext));
						return tex;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("[Resources] Could not load '" + path + "': " + e.Message);
			}
			return null;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.ToArray<T>(EngineHost.LiveObjects(typeof(T), true));

		/// <summary>
		/// Frees nothing, unlike Unity, which unloads assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		internal static void EngineClear() => cache.Clear();
	}
}

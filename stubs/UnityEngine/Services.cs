// Unity engine stand-in (not Unity): time, input, physics, logging, application, screen, preferences and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; } = Engine.FrameTime;
	}

	/// <summary>Fed by Engine.Click and Engine.Hold.</summary>
	public static class Input
	{
		internal static bool down, up, keyDown;
		internal static KeyCode key;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButtonDown (int button)
		{
			return button == 0 && down;
		}

		public static bool GetMouseButtonUp (int button)
		{
			return button == 0 && up;
		}

		public static bool GetKey (KeyCode code)
		{
			return code != KeyCode.None && key == code;
		}

		public static bool GetKeyDown (KeyCode code)
		{
			return keyDown && GetKey (code);
		}

		internal static void Clear ()
		{
			down = up = keyDown = false;
			key = KeyCode.None;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>Hits the nearest active box collider, on a layer in the mask, whose x, y extent holds the ray's origin
		/// and that lies ahead of it within the distance.</summary>
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit ();
			foreach (GameObject go in Engine.scene.Where (g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)) {
				foreach (BoxCollider c in go.components.OfType<BoxCollider> ().Where (c => c.enabled)) {
					Vector3 p = c.transform.position;
					float d = p.z - ray.origin.z;
					if (Math.Abs (ray.origin.x - p.x) <= c.size.x / 2 && Math.Abs (ray.origin.y - p.y) <= c.size.y / 2
					    && d >= 0 && d <= distance && (hitInfo.collider == null || d < hitInfo.distance))
						hitInfo = new RaycastHit { collider = c, distance = d };
				}
			}
			return hitInfo.collider != null;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.WriteLine ("Error: " + message);
		}
	}

	public static class Application
	{
		static string dataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "MemoryCards");

		public static int targetFrameRate { get; set; }

		/// <summary>Settable here (host side), so that a run can keep its files elsewhere; the folder is made on demand.</summary>
		public static string persistentDataPath {
			get {
				Directory.CreateDirectory (dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}

		public static SystemLanguage systemLanguage {
			get {
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
				case "en":
					return SystemLanguage.English;
				case "ar":
					return SystemLanguage.Arabic;
				default:
					return SystemLanguage.Unknown;
				}
			}
		}

		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Clears the scene but for objects kept with DontDestroyOnLoad, then builds the named scene, at the end of the frame.</summary>
		public static void LoadLevel (string name)
		{
			Engine.RequestLevel (name);
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
	}

	/// <summary>Integers kept in a file, PlayerPrefs.txt, under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Read ()
		{
			if (!File.Exists (FilePath))
				return new Dictionary<string, int> ();
			return File.ReadAllLines (FilePath).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1]));
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			int value;
			return Read ().TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			Dictionary<string, int> all = Read ();
			all [key] = value;
			File.WriteAllLines (FilePath, all.Select (p => p.Key + "=" + p.Value));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Reads the Resources folder copied beside the program. Only text files load (as a TextAsset);
	/// nothing found, or another type asked for, gives null.</summary>
	public static class Resources
	{
		public static Object Load (string path)
		{
			return Load (path, typeof(Object));
		}

		public static Object Load (string path, Type systemTypeInstance)
		{
			string full = Path.Combine (AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName (full);
			if (!systemTypeInstance.IsAssignableFrom (typeof(TextAsset)) || !Directory.Exists (dir))
				return null;
			string file = Directory.GetFiles (dir).FirstOrDefault (f => Path.GetFileNameWithoutExtension (f) == Path.GetFileName (full));
			return file == null ? null : new TextAsset { name = Path.GetFileName (full), text = File.ReadAllText (file) };
		}

		public static void UnloadUnusedAssets ()
		{
		}
	}
}

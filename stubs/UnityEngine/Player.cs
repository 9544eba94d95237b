// Stand-in for the Unity player's services: Time, Application, Screen, Debug with the log callbacks,
// PlayerPrefs (kept in a file under persistentDataPath), Resources and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		// The game time up to which fixed steps have run: they follow the scaled time.
		internal static float fixedTime;
		public static int frameCount { get; private set; }
		/// <summary>
		/// This moves on by the fixed frame step, not by wall-clock time as in Unity, so it always
		/// equals unscaledTime.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime, frameStep = 1 / 60f;

		internal static void BeginFrame()
		{
			frameCount++;
			// Each frame counts as frameStep seconds, where Unity measures the real time each
			// frame took.
			unscaledDeltaTime = frameStep;
			unscaledTime += frameStep;
			deltaTime = frameStep * timeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = fixedTime = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0;
			timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static string persistentPath, dataFolder;
		internal static bool quitRequested;

		/// <summary>
		/// This is fixed at LinuxPlayer whatever the host system is, where Unity reports the
		/// platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return persistentPath; } }
		public static string dataPath { get { return dataFolder; } }

		[Obsolete("Use logMessageReceived")]
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		static LogCallback logCallback;
		internal static void ClearLogCallbacks() { logCallback = null; logMessageReceived = null; }
		internal static void Log(string condition, string stackTrace, LogType type)
		{
			if (logCallback != null) logCallback(condition, stackTrace, type);
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}

		public static void Quit() { quitRequested = true; }
		/// <summary>
		/// This only writes the address to the log, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
		public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
		public static bool isLoadingLevel { get { return SceneManager.loading != null; } }
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManager.LoadSceneAsync(name); }
		public static AsyncOperation LoadLevelAsync(int index) { return SceneManager.LoadSceneAsync(index); }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal float progressValue;
		internal bool done;
		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }
		/// <summary>
		/// Neither allowSceneActivation nor priority is read by the scene load in this stub, where
		/// Unity holds an async load at 0.9 progress while allowSceneActivation is false.
		/// </summary>
		public bool allowSceneActivation = true;
		public int priority;
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		internal static int w = 960, h = 640;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static bool fullScreen;
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = 60 }; } }
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		/// <summary>
		/// preferredRefreshRate is ignored, and currentResolution always reports 60 Hz, not the
		/// display's rate as in Unity.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			w = width; h = height; fullScreen = fullscreen;
		}
	}

	public static class Debug
	{
		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			(type == LogType.Log ? Console.Out : Console.Error).WriteLine(text);
			Application.Log(text, type == LogType.Log ? "" : Environment.StackTrace, type);
		}
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void Log(object message, Object context) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogError(object message, Object context) { Write(message, LogType.Error); }
		public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// One line a key: type letter, tab, escaped key, tab, value.
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null && loadedFrom == FilePath) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						prefs[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
							: p[0] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
					}
				return prefs;
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
		/// <summary>
		/// Each set rewrites the whole file at once, where Unity keeps changes in memory until Save
		/// is called or the player quits.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] content;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] content) { this.content = content; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(content); } }
		public byte[] bytes { get { return content; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static string folder;
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// A text asset from the Resources folder; else an asset the host put at that path; else a
		// blank placeholder of the kind asked for (the art is missing).
		public static Object Load(string path, Type type)
		{
			Object placed;
			if (assets.TryGetValue(path, out placed)) return type.IsInstanceOfType(placed) ? placed : null;
			string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			Object blank;
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				Engine.MakingAsset = true;
				try { blank = new GameObject(Path.GetFileName(path)); }
				finally { Engine.MakingAsset = false; }
			}
			else if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(TextAsset)) return null;
			else blank = (Object)Activator.CreateInstance(type, true);
			// Unity returns null when no asset is found, but here the placeholder is cached under
			// the path, so later loads of that path return the same object.
			blank.name = Path.GetFileName(path);
			return assets[path] = blank;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// This frees nothing and is done at once, unlike Unity, which unloads unreferenced assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true, progressValue = 1 }; }
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Engine.Objects.SelectMany(g => g.components.Cast<Object>().Prepend(g)).Concat(assets.Values)
				.Where(type.IsInstanceOfType).Distinct().ToArray();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		internal static readonly List<string> scenes = new List<string>();
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static Scene active = new Scene { name = "", buildIndex = -1 };
		internal static AsyncOperation loading;
		internal static int asyncFrames = 10;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		internal static void ClearEvents() { sceneLoaded = null; }

		public static Scene GetActiveScene() { return active; }

		static string NameOf(int index) { return index >= 0 && index < scenes.Count ? scenes[index] : null; }
		internal static int IndexOf(string name)
		{
			if (!scenes.Contains(name)) scenes.Add(name);
			return scenes.IndexOf(name);
		}

		public static void LoadScene(string name) { Queue(name, 0); }
		public static void LoadScene(int index) { Queue(NameOf(index), 0); }
		public static AsyncOperation LoadSceneAsync(string name) { return Queue(name, asyncFrames); }
		public static AsyncOperation LoadSceneAsync(int index) { return Queue(NameOf(index), asyncFrames); }

		// The load takes effect at the end of the frame; an async one after that many frames.
		static AsyncOperation Queue(string name, int frames)
		{
			if (name == null) { Debug.LogError("Scene couldn't be loaded: it is not in the build settings."); return null; }
			AsyncOperation op = new AsyncOperation();
			loading = op;
			int left = frames;
			Action step = null;
			step = () =>
			{
				if (loading != op) return;
				if (left-- > 0) { op.progressValue = 0.9f * (frames - left) / (frames + 1); Engine.PendingLoad = step; return; }
				Load(name);
				op.progressValue = 1; op.done = true;
				if (loading == op) loading = null;
			};
			Engine.PendingLoad = step;
			return op;
		}

		internal static void Load(string name)
		{
			Engine.UnloadScene();
			active = new Scene { name = name, buildIndex = IndexOf(name) };
			Time.levelLoadTime = Time.time;
			Action build;
			if (builders.TryGetValue(name, out build)) build();
			if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
		}
	}
}

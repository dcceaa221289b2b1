// Stand-in for Unity's platform services: Time (driven by a fixed frame step), Application, Screen,
// Input, Debug (to the console), PlayerPrefs (persisted in a file), Resources (blank placeholders),
// SceneManager, and the Host class through which the start and the tests drive the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		internal static float levelStart;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
			// realtimeSinceStartup moves by the frame step, as the other clocks do, not by
			// wall-clock time as in Unity. So WaitForSecondsRealtime ends after a number of
			// frames, not after real seconds.
			realtimeSinceStartup += step;
		}
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelStart = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum RuntimePlatform { Android = 11, IPhonePlayer = 8 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Japanese = 22 }

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.GetFullPath("PlayerData");
		/// <summary>
		/// The cache folder is a tmp folder inside persistentDataPath and is created on each read,
		/// and dataPath below is persistentDataPath itself. In Unity, both are locations separate
		/// from persistentDataPath.
		/// </summary>
		public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "tmp")).FullName; } }
		public static string dataPath { get { return persistentDataPath; } }
		public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }
		public static string version = "1.0.0";
		public static string bundleIdentifier = "com.example.game";
		public static string identifier { get { return bundleIdentifier; } }
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isMobilePlatform = true, isEditor = false, isPlaying = true, runInBackground;
		public static int targetFrameRate = -1;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.Japanese;
		public static string loadedLevelName { get { return Engine.activeScene; } }
		public static int loadedLevel { get { return Engine.activeSceneIndex; } }

		/// <summary>
		/// No browser is opened; the link is only recorded and logged.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
		/// <summary>
		/// Nothing stops here. The request is only flagged for the host and logged, where Unity
		/// shuts the player down.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
		public static float dpi = 320f;
		public static bool fullScreen = true;
		public static int sleepTimeout;
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class QualitySettings { public static int vSyncCount; }

	public static class Debug
	{
		public static bool isDebugBuild = false;
		static void Write(string kind, object message)
		{
			var text = kind + (message == null ? "Null" : message.ToString());
			Host.Logs.Add(text);
			if (Host.LogToConsole) Console.Error.WriteLine(text);
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void LogException(Exception e) { Host.Exceptions.Add(e); Write("Exception: ", e); }
		public static void Assert(bool condition) { if (!condition) Write("Assert: ", "failed"); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return values;
			}
		}
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "f"); }
		public static void SetString(string key, string value) { Set(key, "s" + value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			if (!Values.TryGetValue(key, out var v) || v.ValueKind != JsonValueKind.String) return defaultValue;
			var s = v.GetString();
			return s.EndsWith("f") ? float.Parse(s.TrimEnd('f'), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			if (!Values.TryGetValue(key, out var v) || v.ValueKind != JsonValueKind.String) return defaultValue;
			var s = v.GetString();
			return s.StartsWith("s") ? s.Substring(1) : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
		internal static void Unload() { values = null; }
	}

	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		/// <summary>Untyped: the asset the path holds (the project's Audio folder holds clips).</summary>
		public static Object Load(string path) { return Load(path, path.StartsWith("Audio/") ? typeof(AudioClip) : typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>What the project's Resources folder held is not here: a blank placeholder of the asked type and name.</summary>
		public static Object Load(string path, Type type)
		{
			var key = type.FullName + ":" + path;
			// Unlike Unity, which returns null for a path with no asset of the type, this never
			// gives null. A missing or destroyed cached object is replaced with a new placeholder.
			if (!loaded.TryGetValue(key, out var o) || o == null)
				loaded[key] = o = Placeholders.Blank(type, path.Substring(path.LastIndexOf('/') + 1), Host.Prefab(path));
			return o;
		}
		/// <summary>
		/// Only the one placeholder for the path itself comes back, where Unity loads every asset
		/// in the folder.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object { return new[] { Load<T>(path) }; }
		public static Object[] LoadAll(string path) { return new[] { Load(path) }; }
		/// <summary>
		/// The load happens at once and the request's isDone is true from the start, where Unity
		/// loads over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
		/// <summary>
		/// Nothing is unloaded, and the returned operation is already done. UnloadAsset below also
		/// does nothing, where Unity frees the asset.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object asset) { }
	}

	/// <summary>How the start and the tests drive the engine stand-in.</summary>
	public static class Host
	{
		public static float FrameStep = 1f / 30f;
		public static bool LogToConsole = true;
		public static readonly List<string> Logs = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		static readonly List<string> order = new List<string>();

		/// <summary>Destroys everything and starts again with time 0 and the given data folder.</summary>
		public static void Reset(string persistentDataPath, int? randomSeed = null)
		{
			if (randomSeed.HasValue) Random.Seed(randomSeed.Value);
			Engine.Reset();
			Network.Reset();
			Physics2D.Reset();
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
			Purchasing.StandInStore.Reset();
			Resources.loaded.Clear();
			PlayerPrefs.Unload();
			Time.Reset();
			Input.Reset();
			Logs.Clear(); Exceptions.Clear(); OpenedUrls.Clear(); QuitRequested = false;
			Application.persistentDataPath = Path.GetFullPath(persistentDataPath);
			Directory.CreateDirectory(Application.persistentDataPath);
		}

		static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		/// <summary>What a Resources prefab held that the game relies on (its components), as the scene list does for scenes.</summary>
		public static void RegisterPrefab(string resourcesPath, Action<GameObject> build) { prefabs[resourcesPath] = build; }
		internal static Action<GameObject> Prefab(string path) { return prefabs.TryGetValue(path, out var b) ? b : null; }

		public static void RegisterScene(string name, Action build)
		{
			Engine.scenes[name] = build;
			if (!order.Contains(name)) order.Add(name);
		}
		internal static int SceneIndex(string name) { return order.IndexOf(name); }
		internal static string SceneName(int index) { return order[index]; }

		public static void LoadScene(string name) { Engine.LoadScene(name); }
		public static string ActiveScene { get { return Engine.activeScene; } }
		public static void Frame() { Engine.Frame(); }
		/// <summary>Called by a test's server stand-in that holds the reply now awaited (a server that does not answer): the frame goes on without it.</summary>
		public static void ReplyHeld() { Network.held.Set(); }
		public static void RunSeconds(float seconds)
		{
			var end = Time.unscaledTime + seconds - FrameStep / 2;
			while (Time.unscaledTime < end) Frame();
		}
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			var end = Time.unscaledTime + maxSeconds;
			while (!condition())
			{
				if (Time.unscaledTime >= end) return false;
				Frame();
			}
			return true;
		}
		public static GameObject[] AllObjects() { return Engine.Live().ToArray(); }
		/// <summary>The components an object holds (a blank placeholder's answering aside).</summary>
		public static Component[] ComponentsOf(GameObject go) { return go.components.ToArray(); }
		public static string PathOf(GameObject go)
		{
			var path = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded { get { return true; } }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(Host.SceneName(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			LoadScene(sceneName);
			return new AsyncOperation { doneWhen = () => Engine.activeScene == sceneName && Engine.pendingScene == null };
		}
		public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene, buildIndex = Engine.activeSceneIndex }; }
	}
}

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	/// <summary>Input stand-in: no device; the start and tests hold keys down through Host-side setters.</summary>
	public static class Input
	{
		static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
		/// <summary>True only in the frame the key went down.</summary>
		public static bool GetKeyDown(KeyCode key) { int frame; return downFrame.TryGetValue(key, out frame) && frame == Time.frameCount; }
		/// <summary>Host side, between frames: a key pressed now is down in the next frame.</summary>
		public static void SetKey(KeyCode key, bool down) { if (!down) downFrame.Remove(key); else if (!downFrame.ContainsKey(key)) downFrame[key] = Time.frameCount + 1; }
		internal static void Reset() { downFrame.Clear(); }
	}
}

namespace UnityEngine
{
	public class UnityException : Exception { public UnityException(string message) : base(message) { } }

	public static class RectTransformUtility
	{
		/// <summary>Screen point to the rect's local space, through the camera (or straight, for an overlay canvas).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			var world = cam == null ? new Vector3(screenPoint.x, screenPoint.y) : cam.ScreenToWorldPoint(screenPoint);
			localPoint = rect.InverseTransformPoint(world);
			// This always returns true. With a camera, the point is turned straight into a world
			// point rather than cast onto the rectangle's plane. Unity returns false when that ray
			// misses the plane.
			return true;
		}
	}
}

// Stand-in for Unity's runtime services (UnityEngine): Time, Input, Screen, Application with registered scenes,
// PlayerPrefs kept in a file, Resources reading src/Resources/<path>.json, Debug and the small types they use.
// Plain own code; the caller (a test or the example) sets the input and registers the scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledDelta, unscaledDelta;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDelta = dt;
			scaledDelta = dt * timeScale;
			time += scaledDelta;
			unscaledTime += dt;
		}
		internal static void Reset() { timeScale = 1f; fixedDeltaTime = 0.02f; time = 0; unscaledTime = 0; frameCount = 0; scaledDelta = unscaledDelta = 0; }
	}

	public enum KeyCode { None, Space, Escape, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, LeftArrow, RightArrow, UpArrow, DownArrow, Mouse0 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	/// <summary>Input of the current frame. The caller sets the next frame's input with Press, Click, SetTouches and
	/// mousePosition; it holds for one Engine.Step.</summary>
	public static class Input
	{
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
		static HashSet<string> buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
		static List<KeyCode> nextDown = new List<KeyCode>(), nextUp = new List<KeyCode>();
		static List<string> nextButtonsDown = new List<string>(), nextButtonsUp = new List<string>();
		static Touch[] current = new Touch[0], next = new Touch[0];
		public static Vector3 mousePosition;

		/// <summary>Key pressed (down and up) in the next frame.</summary>
		public static void Press(KeyCode key) { nextDown.Add(key); nextUp.Add(key); }
		/// <summary>A button ("Fire1") pressed and released in the next frame, at the given mouse position if any.</summary>
		public static void Click(string button, Vector3? at = null)
		{
			nextButtonsDown.Add(button); nextButtonsUp.Add(button);
			if (at.HasValue) mousePosition = at.Value;
		}
		public static void SetTouches(params Touch[] touches) { next = touches; }

		internal static void BeginFrame()
		{
			down = new HashSet<KeyCode>(nextDown); up = new HashSet<KeyCode>(nextUp);
			foreach (KeyCode k in down) held.Add(k);
			foreach (KeyCode k in up) held.Remove(k);
			buttonsDown = new HashSet<string>(nextButtonsDown); buttonsUp = new HashSet<string>(nextButtonsUp);
			current = next; next = new Touch[0];
			nextDown.Clear(); nextUp.Clear(); nextButtonsDown.Clear(); nextButtonsUp.Clear();
		}
		internal static void Reset()
		{
			nextDown.Clear(); nextUp.Clear(); nextButtonsDown.Clear(); nextButtonsUp.Clear(); held.Clear();
			BeginFrame(); mousePosition = Vector3.zero;
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
		public static bool GetButtonUp(string name) { return buttonsUp.Contains(name); }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return current.ToArray(); } }
		public static Touch GetTouch(int i) { return current[i]; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool allowSceneActivation = true;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}


	/// <summary>Scenes are registered by the caller (name and a builder of its objects); the build index is the
	/// registration order. A load destroys the scene's objects (not DontDestroyOnLoad ones) at the end of the frame
	/// and calls the builder.</summary>
	public static class Application
	{
		static List<string> scenes = new List<string>();
		static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pending;
		static List<AsyncOperation> loading = new List<AsyncOperation>();
		public static int targetFrameRate = -1;
		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get { return loadedLevel < scenes.Count ? scenes[loadedLevel] : ""; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ??
					Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "platformer");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void RegisterScene(string name, Action build = null)
		{
			if (!scenes.Contains(name)) scenes.Add(name);
			builders[name] = build;
		}

		public static void LoadLevel(int index) { LoadLevel(scenes[index]); }
		public static void LoadLevel(string name)
		{
			if (!scenes.Contains(name)) { Debug.LogError("Scene " + name + " is not registered"); return; }
			pending = name;
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(scenes[index]); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation { scene = name };
			if (!scenes.Contains(name)) { Debug.LogError("Scene " + name + " is not registered"); return op; }
			loading.Add(op);
			return op;
		}
		// As the player does when it quits: every behaviour gets OnApplicationQuit, then PlayerPrefs are written.
		public static void Quit() { Engine.SendToAll("OnApplicationQuit"); PlayerPrefs.Save(); }

		internal static void EndFrame()
		{
			foreach (AsyncOperation op in loading.ToList())
			{
				op.progress = Mathf.Min(0.9f, op.progress + 0.45f);
				if (op.progress >= 0.9f && op.allowSceneActivation) { loading.Remove(op); pending = op.scene; op.progress = 1f; op.isDone = true; }
			}
			if (pending == null) return;
			string name = pending;
			pending = null;
			loadedLevel = scenes.IndexOf(name);
			Engine.LoadScene(name);
		}
		internal static void Built(string name)
		{
			Action build;
			if (builders.TryGetValue(name, out build) && build != null) build();
		}
		internal static void Reset() { scenes.Clear(); builders.Clear(); pending = null; loading.Clear(); loadedLevel = 0; }
	}

	/// <summary>Kept in memory; Save writes them to a file in persistentDataPath and they are read back at start.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}
		/// <summary>Forgets the values in memory, so the next read loads the file again (a new start).</summary>
		public static void Reload() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static string GetString(string key, string fallback = "") { string v; return Values.TryGetValue(key, out v) ? v : fallback; }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float fallback = 0f) { float v; return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : fallback; }
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.json beside the program as a TextAsset.</summary>
		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
		public static Object Load(string path, Type type)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}

	public static class Debug
	{
		/// <summary>Errors and exceptions logged so far (game code's exceptions are logged, as Unity does).</summary>
		public static readonly List<string> errors = new List<string>();
		public static void LogError(object message) { errors.Add(Convert.ToString(message)); }
		public static void LogException(Exception e) { errors.Add(e.ToString()); Console.Error.WriteLine(e); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawSphere(Vector3 c, float r) { }
	}

}

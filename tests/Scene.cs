// Test helpers: a clean stand-in world per test, and GameObjects wired as a scene would hold them.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static readonly string dataPath = Path.Combine(Path.GetTempPath(), "platformer-tests-" + Environment.ProcessId);

	static GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		// GameManager's eager instance registers its handlers when the class is first used: do it now, before the
		// first test clears the handlers, so every test runs with one GameManager's handlers.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GameManager).TypeHandle);
	}

	protected GameTest()
	{
		Engine.Reset();
		LeanTween.cancelAll();
		Lean.LeanTouch.OnDrag = null;
		Lean.LeanTouch.OnFingerUp = null;
		Debug.errors.Clear();
		Directory.CreateDirectory(dataPath);
		foreach (string f in Directory.GetFiles(dataPath)) File.Delete(f);
		PlayerPrefs.Reload();
		PlayerPrefs.DeleteAll();
		ChartboostSDK.Chartboost.Reset();
		AndroidInAppPurchaseManager.Reset();
		UnityEngine.Advertisements.Advertisement.Reset();
		UnityEngine.Analytics.Analytics.Events.Clear();
		AndroidMessage.Shown.Clear();
		InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.Offline;
		AudioListener.volume = 1f;
		foreach (Type t in new[] { typeof(ChartboostSDK.Chartboost), typeof(AndroidInAppPurchaseManager) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		NewStart();
	}

	/// <summary>A new start of the game: GameManager is built again from PlayerPrefs, the save file or the default.</summary>
	protected static GameManager NewStart()
	{
		ConstructorInfo ctor = typeof(GameManager).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes);
		GameManager gm = (GameManager)ctor.Invoke(null);
		typeof(GameManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, gm);
		return gm;
	}

	protected static GameManager Game { get { return GameManager.Instance; } }
	protected static string DataPath { get { return dataPath; } }

	/// <summary>An inactive GameObject: add components, wire their fields, then Activate (Awake runs then, as in a loaded scene).</summary>
	protected static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		if (parent != null) g.transform.SetParent(parent, false);
		foreach (Type t in components) g.AddComponent(t);
		return g;
	}

	protected static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }

	protected static void Frames(int n, float dt = 1f / 60f) { for (int i = 0; i < n; i++) Engine.Step(dt); }

	public virtual void Dispose() { Time.timeScale = 1f; }
}

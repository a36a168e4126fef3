// The stand-in engine's frame loop (not a Unity type): Unity would run this part itself. Engine.Step(delta) advances
// one frame: input, Start, fixed steps with physics, Start for what they made, Update, coroutines and Invoke, LateUpdate, FrameEnd (tweens),
// services' answers (Later), destruction and scene loads. Engine.Reset() empties the scene and the clock for the next test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static float fixedClock;
		static bool inFrame;
		internal static bool inFixed;

		/// <summary>Raised once a frame after the new input is applied, before the fixed steps and Update.</summary>
		public static event Action FrameStart;
		/// <summary>Raised once a frame after LateUpdate (tweens and services that answer on a later frame use it).</summary>
		public static event Action FrameEnd;

		static Queue<Action> later = new Queue<Action>();
		/// <summary>Runs an answer at the end of this frame (of the next one when asked outside a frame or while answers
		/// are given): services that answer on a later frame, as a device does, use it.</summary>
		public static void Later(Action answer) { later.Enqueue(answer); }

		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

		public static IEnumerable<GameObject> Objects { get { return objects.Where(g => !g.destroyed); } }

		/// <summary>Advances one frame of deltaTime seconds (unscaled).</summary>
		public static void Step(float deltaTime = 1f / 60f)
		{
			inFrame = true;
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			FrameStart?.Invoke();
			// As in Unity, Start comes before an object's first FixedUpdate, and again for objects the fixed steps made.
			StartPending();
			fixedClock += Time.deltaTime;
			while (fixedClock >= Time.fixedDeltaTime && Time.timeScale > 0)
			{
				fixedClock -= Time.fixedDeltaTime;
				inFixed = true;
				Broadcast("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				inFixed = false;
			}
			StartPending();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines();
			Broadcast("LateUpdate");
			// A handler's exception (game code answering a service) is logged, as Unity logs it, and the frame goes on.
			foreach (Action end in FrameEnd?.GetInvocationList() ?? new Delegate[0])
				try { end(); } catch (Exception e) { Debug.LogException(e); }
			for (int n = later.Count; n > 0; n--)
			{
				Action answer = later.Dequeue();
				try { answer(); } catch (Exception e) { Debug.LogException(e); }
			}
			EndFrame();
			inFrame = false;
		}

		/// <summary>Steps frames until seconds of unscaled time have passed.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			for (float t = 0; t < seconds - 1e-5f; t += deltaTime) Step(deltaTime);
		}

		/// <summary>Empties the scene, clock, input, pending invokes and registered scenes (tests share this state).</summary>
		public static void Reset()
		{
			// The old scene's objects read as destroyed, so singletons that hold them (x != null) let go.
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); later.Clear();
			fixedClock = 0; inFrame = false;
			Time.Reset(); Input.Reset(); Application.Reset(); Physics2D.Reset();
		}

		static void StartPending()
		{
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList())
				if (b.isActiveAndEnabled && !b.started) { b.started = true; Call(b, "Start", null, false); }
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
		}

		static void Broadcast(string method)
		{
			foreach (MonoBehaviour b in Behaviours().ToList())
				if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, method, null, false);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[(type, name)] = m;
			return m;
		}

		/// <summary>Calls a message method by name as Unity does; an exception is logged and the frame goes on.</summary>
		internal static bool Call(MonoBehaviour b, string method, object arg, bool argGiven)
		{
			MethodInfo m = Find(b.GetType(), method);
			if (m == null) return false;
			object result = Run(b, m, arg);
			if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result, method);
			return true;
		}

		internal static object Invoke(MonoBehaviour b, string method, object arg)
		{
			MethodInfo m = Find(b.GetType(), method);
			if (m == null) { Debug.LogError("No method " + method + " on " + b.GetType().Name); return null; }
			return Run(b, m, arg);
		}

		static object Run(MonoBehaviour b, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && c.gameObject.activeInHierarchy) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake", null, false); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null, false);
		}

		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			foreach (MonoBehaviour b in g.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (nowActive && b.gameObject.activeInHierarchy) Wake(b);
				else if (!nowActive && b.awoken)
				{
					foreach (Coroutine c in b.routines.ToList()) Stop(c);
					if (b.enabled) Call(b, "OnDisable", null, false);
				}
			}
		}

		internal static void EnabledChanged(Behaviour behaviour, bool enabled)
		{
			MonoBehaviour b = behaviour as MonoBehaviour;
			if (b == null) return;
			if (enabled) Wake(b);
			else if (b.awoken) Call(b, "OnDisable", null, false);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method)
		{
			if (!b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because " + b.name + " is inactive");
				return null;
			}
			Coroutine c = new Coroutine { owner = b, routine = routine, method = method };
			b.routines.Add(c);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			c.owner.routines.Remove(c);
			coroutines.Remove(c);
		}

		static void Advance(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.done) { Stop(c); return; }
			object y = c.routine.Current;
			c.waiting = y;
			if (y is WaitForSeconds) { c.resumeAt = Time.time + ((WaitForSeconds)y).seconds; c.realtime = false; }
			else if (y is WaitForSecondsRealtime) { c.resumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).seconds; c.realtime = true; }
			else if (y is IEnumerator) c.waiting = StartCoroutine(c.owner, (IEnumerator)y, null);
		}

		static bool Ready(Coroutine c)
		{
			object y = c.waiting;
			if (c.lastFrame == Time.frameCount) return false;
			if (y is WaitForSeconds || y is WaitForSecondsRealtime) return (c.realtime ? Time.realtimeSinceStartup : Time.time) >= c.resumeAt - 1e-5f;
			if (y is Coroutine) return ((Coroutine)y).done;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && !c.owner.destroyed && Ready(c)) Advance(c);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToList())
			{
				if (!invokes.Contains(i) || Time.time < i.due - 1e-5f) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.rate < 0) invokes.Remove(i); else i.due += Mathf.Max(i.rate, 1e-4f);
				if (i.owner.isActiveAndEnabled || i.rate < 0) Invoke(i.owner, i.method, null);
			}
		}

		internal static void ScheduleDestroy(Object o, float delay)
		{
			doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
			if (!inFrame && delay <= 0) EndFrame();
		}

		static void EndFrame()
		{
			foreach (var d in doomed.ToList())
				if (Time.time >= d.Value - 1e-5f) { doomed.Remove(d); DestroyNow(d.Key); }
			Application.EndFrame();
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				if (g.activeInHierarchy) ActiveChanged(g, false);
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) Destroyed(c);
				g.destroyed = true;
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				g.transform.Unparent();
				objects.Remove(g);
				return;
			}
			Component comp = o as Component;
			if (comp is MonoBehaviour && comp.gameObject.activeInHierarchy && ((MonoBehaviour)comp).enabled && ((MonoBehaviour)comp).awoken)
				Call((MonoBehaviour)comp, "OnDisable", null, false);
			if (comp != null) Destroyed(comp); else o.destroyed = true;
		}

		static void Destroyed(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				foreach (Coroutine r in b.routines.ToList()) Stop(r);
				invokes.RemoveAll(i => i.owner == b);
				if (b.awoken) Call(b, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		/// <summary>Sends a message to every active behaviour (OnApplicationQuit, OnApplicationPause, OnApplicationFocus).</summary>
		public static void SendToAll(string method, object arg = null)
		{
			foreach (MonoBehaviour b in Behaviours().ToList()) if (b.enabled) Call(b, method, arg, arg != null);
		}

		internal static void LoadScene(string name)
		{
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
			Application.Built(name);
		}
	}

	// Copies a GameObject tree: Unity's serialised fields (public or [SerializeField] on game scripts, all fields of
	// the engine's own components), arrays and lists copied, references into the tree pointed at the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Shell(source, map);
			foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map);
			GameObject copy = (GameObject)map[source];
			copy.name = source.name + "(Clone)";
			copy.transform.Unparent();
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.localScale;
			if (copy.activeSelf) Engine.ActiveChanged(copy, true);
			return (Object)map[original];
		}

		static void Shell(GameObject g, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(true);
			map[g] = copy;
			Engine.objects.Add(copy);
			foreach (Component c in g.components.Where(c => !c.destroyed))
				map[c] = Activator.CreateInstance(c.GetType(), true);
			foreach (Transform child in g.transform.children.Where(c => !c.destroyed)) Shell(child.gameObject, map);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					if (!engine && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, Copy(f.GetValue(from), map));
				}
			}
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(Copy(e, map));
				return l;
			}
			return v;
		}
	}
}

// Stand-in for Unity's renderers, camera, particles, animator and audio (UnityEngine, UnityEngine.Audio): kept as
// plain records of their state (enabled, colour, playing, parameters, last state played); nothing is drawn or heard.
// The camera's conversions are real for an orthographic camera. Plain own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		public int renderQueue = 2000;
		public Material() { }
		/// <summary>
		/// Copies only colour, texture offset and name, while Unity's copy takes the shader and all
		/// of its properties.
		/// </summary>
		public Material(Material source) { color = source.color; mainTextureOffset = source.mainTextureOffset; name = source.name; }
		/// <summary>
		/// Ignores the value, while Unity's SetFloat stores the shader property.
		/// </summary>
		public void SetFloat(string property, float v) { }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] Material own;
		/// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get { return own ?? (own = sharedMaterial != null ? new Material(sharedMaterial) : new Material()); }
			set { own = value; }
		}
		/// <summary>
		/// Builds the box from the transform's position and scale, not from the drawn sprite or
		/// mesh as Unity does.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public Vector3[] positions = new Vector3[2];
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public int positionCount { get { return positions.Length; } set { SetVertexCount(value); } }
		public void SetPosition(int index, Vector3 p) { positions[index] = p; }
		public Vector3 GetPosition(int index) { return positions[index]; }
		public float startWidth = 1f, endWidth = 1f;
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		/// <summary>
		/// Sets every normal to Vector3.back, where Unity computes normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = vertices.Select(v => Vector3.back).ToArray(); }
		public void RecalculateBounds() { }
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, while Unity's mesh getter first gives this filter its
		/// own copy.
		/// </summary>
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public enum ParticleSystemSimulationSpace { Local, World }

	public class ParticleSystem : Component
	{
		public bool loop = true, playOnAwake = true;
		public float startLifetime = 5f, startSize = 1f, startSpeed = 5f, startRotation, startDelay, duration = 5f;
		public Color startColor = Color.white;
		public ParticleSystemSimulationSpace simulationSpace;
		[NonSerialized] bool playing, paused;
		public bool isPlaying { get { return playing; } }
		// Unity's "with children" is the default for these calls.
		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForEach(withChildren, p => { p.playing = true; p.paused = false; }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { ForEach(withChildren, p => { p.playing = false; p.paused = false; }); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { ForEach(withChildren, p => { p.playing = false; p.paused = true; }); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		void ForEach(bool withChildren, Action<ParticleSystem> a)
		{
			foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) a(p);
		}
	}


	public class Animator : Behaviour
	{
		/// <summary>Parameters set by the game, and the states asked for with Play (last one last).</summary>
		[NonSerialized] public Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] public List<string> played = new List<string>();
		public float speed = 1f;
		public string lastPlayed { get { return played.LastOrDefault(); } }
		public void Play(string state) { played.Add(state); }
		public void Play(string state, int layer) { played.Add(state); }
		public void Play(string state, int layer, float normalizedTime) { played.Add(state); }
		public void StopPlayback() { }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0f; }
		/// <summary>
		/// Nothing resets the trigger, while Unity clears it once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { parameters[name] = true; }
	}

	public class AudioClip : Object { public float length = 1f; }
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true;
		[NonSerialized] bool playing;
		/// <summary>Clips played with PlayOneShot, in order.</summary>
		[NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
		/// <summary>
		/// Stays true after Play until Stop or Pause, even after the time at which Unity would end
		/// a non-looping clip.
		/// </summary>
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Play(ulong delay) { playing = true; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(c); }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public bool orthographic = true;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main
		{
			get
			{
				return Engine.Objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		/// <summary>
		/// Works as an orthographic camera and ignores rotation, even when orthographic is false.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 local = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
			return transform.position + new Vector3(local.x, local.y, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 d = w - transform.position;
			return new Vector3(d.x / (2f * orthographicSize * aspect) + 0.5f, d.y / (2f * orthographicSize) + 0.5f, d.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			return new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		/// <summary>Exposed parameters by name.</summary>
		[NonSerialized] public Dictionary<string, float> values = new Dictionary<string, float>();
		/// <summary>
		/// Accepts any name and returns true, whereas Unity returns false for a parameter that is
		/// not exposed.
		/// </summary>
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
	}
}

// Stands in for the Lean Touch input library (Lean.LeanTouch, LeanFinger, LeanSelectable): own small code holding only
// what src/ uses. Fingers, drag and pinch are read from the stand-in's Input touches of the current frame; OnDrag and
// OnFingerUp fire at UnityEngine.Engine.FrameStart (after the frame's input is set, before Update).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	/// <summary>One touch of the current frame.</summary>
	public class LeanFinger
	{
		public int Index;                  // the touch's fingerId
		public Vector2 ScreenPosition;
		public Vector2 LastScreenPosition; // position less deltaPosition
		public bool Up;                    // the touch ended (or was cancelled) this frame
		public Vector2 ScreenDelta { get { return ScreenPosition - LastScreenPosition; } }
	}

	/// <summary>Marks an object as touchable; holds nothing here.</summary>
	public class LeanSelectable : MonoBehaviour { }

	public class LeanTouch : MonoBehaviour
	{
		/// <summary>Called each frame with DragDelta while fingers move.</summary>
		public static Action<Vector2> OnDrag;
		/// <summary>Called for each touch that ends this frame.</summary>
		public static Action<LeanFinger> OnFingerUp;

		static LeanTouch() { Hook(); }

		// Hooked again on every use, so a reset of the engine's events is harmless.
		static void Hook() { Engine.FrameStart -= FrameStart; Engine.FrameStart += FrameStart; }

		static void FrameStart()
		{
			List<LeanFinger> fingers = Fingers;
			Vector2 drag = DragDelta;
			if (fingers.Count > 0 && (drag.x != 0 || drag.y != 0) && OnDrag != null) OnDrag(drag);
			foreach (LeanFinger f in fingers) if (f.Up && OnFingerUp != null) OnFingerUp(f);
		}

		/// <summary>The touches of the current frame (a new list on each read).</summary>
		public static List<LeanFinger> Fingers
		{
			get
			{
				Hook();
				List<LeanFinger> list = new List<LeanFinger>();
				for (int i = 0; i < Input.touchCount; i++)
				{
					Touch t = Input.GetTouch(i);
					list.Add(new LeanFinger
					{
						Index = t.fingerId, ScreenPosition = t.position, LastScreenPosition = t.position - t.deltaPosition,
						Up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled
					});
				}
				return list;
			}
		}

		/// <summary>Average screen movement of the fingers this frame (zero without fingers).</summary>
		public static Vector2 DragDelta
		{
			get
			{
				List<LeanFinger> f = Fingers;
				Vector2 sum = Vector2.zero;
				foreach (LeanFinger x in f) sum += x.ScreenDelta;
				return f.Count == 0 ? Vector2.zero : sum / f.Count;
			}
		}

		/// <summary>Spread of the fingers now over their spread last frame (1 with fewer than two fingers).</summary>
		public static float PinchScale
		{
			get
			{
				List<LeanFinger> f = Fingers;
				if (f.Count < 2) return 1f;
				float last = Spread(f, true), now = Spread(f, false);
				return last > 0 && now > 0 ? now / last : 1f;
			}
		}

		/// <summary>Average screen position of the fingers (zero without fingers).</summary>
		public static Vector2 GetCenterOfFingers() { return Center(Fingers, false); }

		/// <summary>
		/// Moves by a screen delta and keeps the position within min..max: a RectTransform's anchoredPosition
		/// (one screen pixel = one canvas unit), else localPosition (the delta turned into world units by Camera.main).
		/// </summary>
		public static void MoveObject(Transform transform, Vector2 deltaPosition, Vector2 min, Vector2 max)
		{
			if (transform == null) return;
			RectTransform rt = transform as RectTransform;
			if (rt != null)
			{
				rt.anchoredPosition = Clamp(rt.anchoredPosition + deltaPosition, min, max);
				return;
			}
			transform.position += WorldDelta(transform, deltaPosition, null);
			Vector3 p = transform.localPosition;
			Vector2 c = Clamp(new Vector2(p.x, p.y), min, max);
			transform.localPosition = new Vector3(c.x, c.y, p.z);
		}

		/// <summary>Multiplies the local scale.</summary>
		public static void ScaleObject(Transform transform, float scale)
		{
			if (transform == null || scale == 1f) return;
			transform.localScale = transform.localScale * scale;
		}

		/// <summary>
		/// Multiplies the local scale and keeps the screen point where it was on the object. A RectTransform works in
		/// anchoredPosition, taken as centred on the screen (screen centre = 0,0, one pixel = one unit); other
		/// transforms work in world space through the camera (Camera.main when null).
		/// </summary>
		public static void ScaleObjectRelative(Transform transform, float scale, Vector2 referencePoint, Camera camera = null)
		{
			if (transform == null || scale == 1f) return;
			transform.localScale = transform.localScale * scale;
			RectTransform rt = transform as RectTransform;
			if (rt != null)
			{
				Vector2 pivot = referencePoint - new Vector2(Screen.width / 2f, Screen.height / 2f);
				rt.anchoredPosition = pivot + (rt.anchoredPosition - pivot) * scale;
				return;
			}
			Vector3 pos = transform.position, world = ScreenToWorld(transform, referencePoint, camera);
			Vector3 moved = world + (pos - world) * scale;
			transform.position = new Vector3(moved.x, moved.y, pos.z);
		}

		// ---- inside ----

		static Vector2 Center(List<LeanFinger> f, bool last)
		{
			if (f.Count == 0) return Vector2.zero;
			Vector2 sum = Vector2.zero;
			foreach (LeanFinger x in f) sum += last ? x.LastScreenPosition : x.ScreenPosition;
			return sum / f.Count;
		}

		// Average distance of the fingers from their centre.
		static float Spread(List<LeanFinger> f, bool last)
		{
			Vector2 c = Center(f, last);
			float sum = 0;
			foreach (LeanFinger x in f) sum += ((last ? x.LastScreenPosition : x.ScreenPosition) - c).magnitude;
			return sum / f.Count;
		}

		static Vector2 Clamp(Vector2 v, Vector2 min, Vector2 max)
		{
			return new Vector2(v.x < min.x ? min.x : v.x > max.x ? max.x : v.x, v.y < min.y ? min.y : v.y > max.y ? max.y : v.y);
		}

		static Vector3 ScreenToWorld(Transform t, Vector2 screen, Camera cam)
		{
			if (cam == null) cam = Camera.main;
			if (cam == null) return new Vector3(screen.x, screen.y, t.position.z);
			float depth = cam.WorldToScreenPoint(t.position).z;
			return cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, depth));
		}

		static Vector3 WorldDelta(Transform t, Vector2 delta, Camera cam)
		{
			if (cam == null) cam = Camera.main;
			if (cam == null) return new Vector3(delta.x, delta.y, 0);
			Vector3 s = cam.WorldToScreenPoint(t.position);
			Vector3 d = ScreenToWorld(t, new Vector2(s.x + delta.x, s.y + delta.y), cam) - ScreenToWorld(t, new Vector2(s.x, s.y), cam);
			return new Vector3(d.x, d.y, 0);
		}
	}
}

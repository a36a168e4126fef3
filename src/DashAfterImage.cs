using UnityEngine;
using System.Collections;

/// <summary>
/// Script for the fading color effect produced by the dash after image sprites.
/// </summary>
public class DashAfterImage : MonoBehaviour {

	private SpriteRenderer 	renderer;
	private Transform 		transform;
	/// <summary>
	/// The default color at this frame of the character's animation.
	/// This becomes the default color for the remainder of the script.
	/// </summary>
	private Color 			defaultColor;

	/// <summary>
	/// Get and store a reference to the renderer and transform.
	/// Also store the transform's current color as the default color.
	/// </summary>
	void Awake()
	{
		renderer = this.GetComponent<SpriteRenderer>();
		transform = this.GetComponent<Transform>();
		// The colour is captured once in Awake, so a pooled image comes back to this colour each
		// time it is enabled.
		defaultColor = renderer.material.color;
	}

	/// <summary>
	/// Reset the transform's color to the default.
	/// Then start the fade coroutine.
	/// </summary>
	void OnEnable()
	{
		renderer.material.color = defaultColor;
		// Each enable starts a new fade, which is why the object is reused through the pool.
		StartCoroutine("Fade");
	}

	/// <summary>
	/// Every frame, slightly fade the color until it is invisble, then hide
	/// the transform.
	/// </summary>
	IEnumerator Fade()
	{
		float timeStamp = Time.time;
		float timeToLerp = 0.20f;
		while(Time.time < timeStamp + timeToLerp)
		{
			// The object fades linearly to clear over 0.2 seconds of scaled time.
			renderer.material.color = Color.Lerp(defaultColor, Color.clear, (Time.time - timeStamp) / timeToLerp);
			yield return null;
		}
		// When the fade ends, the object goes back to the shared pool.
		ObjectPool<Transform>.instance.Add(transform);
	}
}

using UnityEngine;
// Breakable Tile behaviour
public class BreakableTile : MonoBehaviour {
	Collider2D collider;
	BrekableTileParent parentScript;
	Animator anim;
	bool broken;
	// Sets the breakable tile of attributes
	void Awake()
	{
		anim = GetComponent<Animator> ();
		collider = GetComponent<Collider2D> ();
		parentScript = GetComponentInParent<BrekableTileParent> ();
	}
	// Inits the default values of attributes
	void Start () {
		broken = false;
	}
	// Trigger interaction with bullets
	void OnTriggerEnter2D(Collider2D obj)
	{
		// The broken flag keeps a second bullet from breaking the group again while the break
		// animation plays.
		if (obj.gameObject.name.Contains ("PlayerBullet") && !broken) {
			if (parentScript) {
				parentScript.BreakAllChildren ();
			} else {
				Disable ();
			}
		}
	}
	// Disables itself, animates with anim, and destroys with event
	public void Disable()
	{
		broken = true;
		collider.enabled = false;
		// The tile is removed by Break, which the animation event calls once the break clip
		// finishes.
		anim.SetBool ("Break", true);
	}
	// On animation Event
	public void Break()
	{
		Destroy (gameObject);
	}
}

/*
 * Turns each non-trigger 2D body entering this trigger into a splash on the parent DynamicWater,
 * then plays a sound whose pitch halves for bodies of mass 10 or more.
 */
using UnityEngine;

public class WaterDetector : MonoBehaviour {

	private AudioSource audio;
	private DynamicWater dw;

	void Start () {
		dw = transform.parent.GetComponent<DynamicWater>();
		audio = GetComponentInChildren<AudioSource> ();
	}

	void OnTriggerEnter2D(Collider2D hit)
	{
		if (!hit.isTrigger) 
		{
			Rigidbody2D rb = hit.GetComponent<Rigidbody2D>();

			// SpikeBall bodies get mass 10 and a downward speed capped at 20, so they always
			// splash with the low pitch.
			if(rb != null && rb.gameObject.layer == LayerMask.NameToLayer("SpikeBall")) {
				rb.mass = 10;
				if(rb.velocity.y < -20) {
					rb.velocity = new Vector2(rb.velocity.x,-20);
				}
			}

			// Bodies without a Rigidbody2D, or on the Chain, Boss or Spikes layers, produce
			// neither a splash nor a sound.
			if(rb != null && 
			   rb.gameObject.layer != LayerMask.NameToLayer("Chain") && 
			   rb.gameObject.layer != LayerMask.NameToLayer("Boss") && 
			   rb.gameObject.layer != LayerMask.NameToLayer("Spikes"))
			{
				// The splash strength is velocity.y/2 × mass/5 ÷ 40; for a capped SpikeBall this
				// gives (-20/2) × (10/5) / 40 = -0.5.
				dw.Splash (transform.position.x, (rb.velocity.y/2) * (rb.mass/5)/40, rb.mass, rb.velocity);
				
				if(rb.mass >= 10) {
					audio.pitch = 0.5f;
				} else {
					audio.pitch = 1.0f;
				}
				
				audio.PlayOneShot (audio.clip);
			}

		}
	}
}

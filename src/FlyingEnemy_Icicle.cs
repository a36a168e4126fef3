/*
 * An icicle hangs from its parent until the player passes roughly beneath it or Drop is called,
 * then falls under half gravity. Touching the player, one of the listed layers or a player bullet
 * freezes it and plays its break animation; DestroyGameobject removes it.
 */
using UnityEngine;

public class FlyingEnemy_Icicle : MonoBehaviour
{
    public float detectionDistance;
    
    private Rigidbody2D rigidbody;
    private AudioSource audio;
    private Transform transform;
    private Collider2D[] colliders;
    private Transform playerTransform;
    private Animator anim;
    
    private void Awake()
    {
        colliders = GetComponents<Collider2D>();
        rigidbody = GetComponent<Rigidbody2D>();
        transform = GetComponent<Transform>();
        audio = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
    }

    private void Start ()
    {
        playerTransform = GameObject.Find ("player").GetComponent <Transform> ();
    }
	
	private void FixedUpdate()
    {
        // A null parent marks an icicle that has already dropped, so the proximity check runs only
        // while it still hangs.
        if (transform.parent != null)
        {
            // Fires when the player is within 0.1 units horizontally and within detectionDistance
            // overall.
            if (transform.position.x < playerTransform.position.x + 0.1f && 
                transform.position.x > playerTransform.position.x - 0.1f && 
                Vector2.Distance (transform.position, playerTransform.position) <= detectionDistance)
            {
                Drop();
            }
        }
    }
    
    private void OnCollisionEnter2D (Collision2D obj)
    {
        // Layers are compared by name, so renaming a layer in the project settings takes it out of
        // this check.
        if (obj.gameObject.name.Contains ("player") || 
            LayerMask.LayerToName (obj.gameObject.layer) == "Ground" || 
            LayerMask.LayerToName (obj.gameObject.layer) == "Enemy" || 
            LayerMask.LayerToName (obj.gameObject.layer) == "Slippery" || 
            LayerMask.LayerToName (obj.gameObject.layer) == "Spikes")
        {
            Disable();
        }
    }
    
    private void OnTriggerEnter2D (Collider2D obj)
    {
        if (obj.gameObject.name.Contains ("PlayerBullet"))
        {
            Disable();
        }
    }
    
    /// <summary>
    /// Gravity and velocity are cleared so the icicle stays in place while the break animation plays.
    /// </summary>
    private void Disable()
    {
        foreach (Collider2D collider in colliders)
            collider.enabled = false;
        
        rigidbody.gravityScale = 0;
        rigidbody.velocity = Vector2.zero;
        audio.PlayOneShot (audio.clip);
        anim.Play ("BolemGossBullet_Break");
    }

    public void Drop ()
    {
        foreach (Collider2D collider in colliders)
            collider.enabled = true;

        // Detaching also stops FixedUpdate from calling Drop again.
        this.transform.parent = null;
        rigidbody.gravityScale = 0.5f;
    }
    
    public void DestroyGameobject ()
    {
        Destroy (this.gameObject);
    }
}

/*
 * A pooled boss projectile moves along its local right each physics step until it hits ground or a
 * player. It then stops and plays its dissipate animation and explosion. DestroyFireball resets it
 * and hands it back to ObjectPool.
 */
using UnityEngine;

public class FrogBossBullet : MonoBehaviour
{
    public float speed;
    public ParticleSystem explosion;
    
    private Collider2D collider;
	private Transform transform;
    private Animator anim;

	private bool stop;
	
	private void Awake()
    {
        transform = GetComponent<Transform>();
        collider = GetComponent<Collider2D>();
        anim = GetComponent<Animator>();
    }

    private void Start()
    {
        
	}
	
	private void Update()
    {
        
	}

	private void FixedUpdate ()
	{
		// speed is a distance per physics step, not per second.
		if (!stop)
			transform.Translate (Vector2.right * speed);
	}
	
	private void DestroyFireball()
    {
		// This undoes what Dissipate changed, so a reused bullet moves and collides again.
		stop = false;
		collider.enabled = true;
        ObjectPool<Transform>.instance.Add (this.gameObject.transform);
    }
    
    private void OnCollisionEnter2D (Collision2D obj)
	{
		if (LayerMask.LayerToName (obj.gameObject.layer) == "Ground" || obj.gameObject.name.Contains ("player"))
			Dissipate();
	}
    
    private void OnTriggerEnter2D (Collider2D obj)
    {
        
	}

	public void Dissipate ()
	{
        // Inactive pooled bullets are skipped, so callers can pass every listed bullet.
        if (gameObject.activeInHierarchy)
        {
            stop = true;
            collider.enabled = false;
            anim.SetBool ("Dissipate", true);
            explosion.Play();
        }
	}
}
